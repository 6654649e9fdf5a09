/*
 * Base class for platform camera permission requests: subclasses supply the request itself, and
 * can call HandleAccessDenied to show an alert that offers to open the app's settings page.
 */
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.Camera
{
    /// <inheritdoc cref="ICameraPermissionManager"/>
    public abstract partial class CameraPermissionManagerBase : ICameraPermissionManager
    {
        /// <summary>
        /// Both services are expression-bodied, so each read calls IoCRegistry.Locate again rather
        /// than reusing a stored instance.
        /// </summary>
        private ISettingsNavigation _settingsNavigation => IoCRegistry.Locate<ISettingsNavigation>();

        private INotificationService _notificationService => IoCRegistry.Locate<INotificationService>();

        /// <inheritdoc/>
        public CameraPermissionManagerBase()
        {
        }

        /// <inheritdoc/>
        public abstract Task<bool> RequestCameraPermissionAsync();

        /// <summary>
        /// In the case that the user wants to access the camera, tell them to go to settings if we cant
        /// </summary>
        protected void HandleAccessDenied()
        {
            var accessDeniedConfig = new AlertEventArgs
            {
                AlertType = AlertEventType.Other,
                Title = "Camera Access Needed",
                Message = "We need to access your camera, go to your settings and allow camera access"
            };

            // The confirm lambda reads _settingsNavigation only when the button is tapped, so that
            // service is resolved at tap time.
            accessDeniedConfig.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, AppResources.Ok, () => this._settingsNavigation.NavigateToSettings(SettingsNavigationDestination.AppSettings)));
            // Cancel gets an empty action, so choosing it just dismisses the alert.
            accessDeniedConfig.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, AppResources.CancelText, () => { }));

            this._notificationService.Alert(accessDeniedConfig);
        }
    }
}
