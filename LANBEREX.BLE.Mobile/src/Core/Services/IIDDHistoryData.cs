/*
 * Contract for receiving raw history data bytes from a peripheral.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDHistoryData
    {
        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);
    }
}
