/*
 * Base for settings navigation that asks the user through a dialog before opening a settings
 * destination, leaving the navigation itself to subclasses.
 */
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Integration
{
    public abstract class SettingsNavigationBase : ISettingsNavigation
    {
        public SettingsNavigationBase()
        {
        }

        public abstract void NavigateToSettings(SettingsNavigationDestination destination);

        public virtual void ShowSettingsPopup(SettingsNavigationDestination destination, IBLEDialogProviderFactory dialogProviderFactory, string title, string message, string okButton, string cancelButton)
        {
            bool? result = null;

            // Blocks on the dialog task; a null provider makes the comparison false, so no
            // navigation happens.
            result = dialogProviderFactory.CreateDialogProvider()?.ShowDialog(title, message, okButton, cancelButton).Result == DialogProviderResult.Positive;

            if (result.HasValue && result.Value)
            {
                NavigateToSettings(destination);
            }
        }
    }
}
