/*
 * Event data pairing a decoded control point reply with the command of type T that it answers.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDControlPointEventArgs<T> : EventArgs
    {
        
        public T Command { get; set; }
                
        public ControlPointData Data { get; set; }
        
    }
}
