/*
 * Declares one operation that turns a restore token into restoration details.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDStateRestorationManager
    {
        IDDStateRestorationDetails Restore(IDDStateRestoreToken restoreToken);
    }
}
