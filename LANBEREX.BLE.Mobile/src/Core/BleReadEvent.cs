/*
 * Carries the result of a read: the status, details and message set on the BleEvent base, plus the
 * bytes read, which stay null unless supplied.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public class BleReadEvent : BleEvent
    {
        public byte[] Data { get; set; }

        public BleReadEvent(BleStatus status, string message = "None", BleGattStatus details = BleGattStatus.None, byte[] data = null)
        {
            Status = status;
            Details = details;
            Message = message;
            Data = data;
        }
    }
}
