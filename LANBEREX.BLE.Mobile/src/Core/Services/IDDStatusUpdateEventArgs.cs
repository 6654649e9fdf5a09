/*
 * Event data for a status update: therapy control state, operational state, reservoir amount
 * remaining and a flags byte.
 */
using System;


namespace LANBEREX.BLE.Mobile.Core.Services
{


    public class IDDStatusUpdateEventArgs : EventArgs
    {
        public IDDTherapyControlState TherapyState { get; set; }
        
        public IDDOperationalState OperationalState { get; set; }
        
        public ushort ReserviorRemaining { get; set; }
        
        public byte Flags { get; set; }
        
    }
}
