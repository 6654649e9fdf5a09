/*
 * Pairs an IsProcessing flag with a DeviceName string, with no behavior.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class BluetoothProcessingMessage
    {
        public bool IsProcessing { get; set; }

        public string DeviceName { get; set; }
    }
}
