using System;
using System.Threading.Tasks;


namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Location services and permission, which some platforms require before BLE scanning.
    /// </summary>
    public interface ILocationServicesManager
    {
        event EventHandler<LocationServicesEnabledStateArgs> EnabledStateChangedEvent;

        /// <summary>
        /// Determines if device requires some form of services to be started, such as GPS/Location, on wearOS this is not required. Platform specific
        /// </summary>
        bool RequiresServicesForBle();

        bool IsEnabled { get; }

        Task EnableServices();

        /// <summary>
        /// Determines if device requires runtime permissions on Android when M and above
        /// </summary>
        bool RequiresPermissionForBle();

        /// <summary>
        /// Requests permission if not granted already
        /// </summary>
        Task<bool> RequestPermission();

        /// <summary>
        /// Determine if has permission to Location-type services
        /// </summary>
        bool HasPermission();

        /// <summary>
        /// Do a config check and log to see how we'll be handling location services on current device/platform
        /// </summary>
        bool CheckIfConfiguredForBle(bool throwExceptionOnFailure);

        /// <summary>
        /// Tries to obtain whatever permission and services are missing, and reports the outcome.
        /// </summary>
        Task<bool> TryToConfigureForBle();
    }
}
