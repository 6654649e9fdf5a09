using LANBEREX.BLE.Mobile.Core;
using System;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Location
{
    /// <summary>
    /// Base for platform location managers. Platforms supply the permission and services checks,
    /// and this class combines them into the checks BLE scanning needs before it starts.
    /// </summary>
    public abstract class LocationServicesManagerBase : ILocationServicesManager
    {
        /// <summary>
        /// Lazy so the dialog factory is resolved on first use, not when the manager is built.
        /// </summary>
        private Lazy<IBLEDialogProviderFactory> _bleDialogProviderFactory;
        
        /// <summary>
        /// Special native client flag
        /// iOS CoreBluetooth functions should return a Error.BluetoothRequiresLocationServicesEnabled error if a scan
        /// call is made without the right location services
        /// </summary>
        /// <returns></returns>
        public abstract bool RequiresServicesForBle();

        /// <summary>
        /// Method to launch setting activity to enable location services for the application
        /// </summary>
        /// <returns></returns>
        public abstract Task EnableServices();
        
        /// <summary>
        /// Special native client flag
        /// Determines if the app requires permission to utilize ble methods
        /// </summary>
        /// <returns></returns>
        public abstract bool RequiresPermissionForBle();

        /// <summary>
        /// Raises method to check and request (if necessary) location permission for the appplication
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> RequestPermission();
        
        /// <summary>
        /// Determines if the current application state has permission to access location information
        /// </summary>
        /// <returns></returns>
        public abstract bool HasPermission();

        /// <summary>
        /// Shortcut to send dialog requests to any UI windows if necessary
        /// </summary>
        protected IBLEDialogProvider _bleDialogProvider => _bleDialogProviderFactory.Value?.CreateDialogProvider();

        /// <summary>
        /// Public property indicating whether the Location Services are currently available and enabled
        /// </summary>
        public virtual bool IsEnabled
        {
            // The base always reports disabled, so a platform that needs services must override
            // this or CheckIfConfiguredForBle always fails the services step.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Event handler for when the Location Services are currently available and enabled
        /// </summary>
        public event EventHandler<LocationServicesEnabledStateArgs> EnabledStateChangedEvent;
        protected void FireEnabledStateChanged(bool isCurrentlyEnabled)
        {
            // The event is null when nobody is subscribed, so the null-conditional call skips
            // raising it.
            EnabledStateChangedEvent?.Invoke(this, new LocationServicesEnabledStateArgs(isCurrentlyEnabled));
        }

        public LocationServicesManagerBase(Lazy<IBLEDialogProviderFactory> bleDialogProviderFactory)
        {
            _bleDialogProviderFactory = bleDialogProviderFactory;
        }
        
        /// <summary>
        /// Permission is checked before services, so when both are missing the error or false
        /// result reports the permission problem.
        /// </summary>
        public virtual bool CheckIfConfiguredForBle(bool throwExceptionOnFailure)
        {
            // A platform that does not need permission passes this step without HasPermission
            // being called.
            if (RequiresPermissionForBle() && !HasPermission())
            {
                if (throwExceptionOnFailure)
                {
                    throw new BLEException(BleStatus.LocationPermissionDenied, "Location permission not granted.");
                }
                return false;
            }

            // Reached only once permission is settled, so a services failure means permission was
            // already granted or not needed.
            if (RequiresServicesForBle() && !IsEnabled)
            {
                if (throwExceptionOnFailure)
                {
                    throw new BLEException(BleStatus.LocationServiceDisabled, "Location services disabled.");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when nothing was left to do. A false result can mean permission was
        /// refused or that the settings screen was opened.
        /// </summary>
        public virtual async Task<bool> TryToConfigureForBle()
        {
            if (RequiresPermissionForBle())
            {
                // RequestPermission may show a system prompt, so this awaits the user's answer
                // before going on.
                var perm = await RequestPermission();
                if (!perm)
                {
                    return false;
                }
            }

            if (RequiresServicesForBle() && !IsEnabled)
            {
                // Even after the settings screen closes, this returns false because the user may
                // not have turned services on. Callers should check again.
                await EnableServices();
                return false;
            }
            return true;
        }
    }
}
