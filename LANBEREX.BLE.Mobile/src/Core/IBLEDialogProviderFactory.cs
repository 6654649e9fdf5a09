/*
 * Creates the dialog provider that ISettingsNavigation.ShowSettingsPopup takes.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface IBLEDialogProviderFactory
    {
        IBLEDialogProvider CreateDialogProvider();
    }
}
