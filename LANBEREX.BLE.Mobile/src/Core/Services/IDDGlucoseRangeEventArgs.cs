/*
 * Holds one command control point op code and does not derive from EventArgs.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDGlucoseRangeEventArgs 
    {
        public CCPOpCode Command { get; set; }
    }
}
