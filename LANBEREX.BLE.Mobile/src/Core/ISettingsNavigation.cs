/*
 * Sends the user to a settings screen, either directly or through a popup built from the given
 * dialog provider factory and texts.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface ISettingsNavigation
    {
        void NavigateToSettings(SettingsNavigationDestination destination);

        void ShowSettingsPopup(SettingsNavigationDestination destination, IBLEDialogProviderFactory dialogProviderFactory,
            string title, string message, string okButton, string cancelButton);
    }
}
