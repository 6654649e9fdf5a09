/*
 * Contract with a single parameterless OnCharacteristicChanged, so no payload is passed in.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDFeatures
    {
        void OnCharacteristicChanged();
    }
}
