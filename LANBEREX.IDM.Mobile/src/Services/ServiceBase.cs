/*
 * Shared base for services: each instance gets an error handler, its own one-slot semaphore and a
 * set of properties that pull collaborators from IoCRegistry. Derived classes bracket work with
 * Lock and ReleaseLock and report through the LogError, LogInfo and LogWarning helpers, which all
 * forward to the handler with this instance as the source.
 */
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services
{
    /// <summary>
    /// This is the base class for all services. It implements logging, exception handling and
    /// single access (through a semaphore) to public methods.
    /// </summary>
    public abstract class ServiceBase
    {
        #region Readonly

        /// <summary>
        /// May be null, either passed in or returned by the registry; every logging helper uses a
        /// null-conditional call, so logging then does nothing instead of throwing.
        /// </summary>
        protected readonly IErrorHandler errorHandler;
        /// <summary>
        /// One semaphore per instance, so two instances of the same service do not exclude each
        /// other; only calls on one instance are serialized.
        /// </summary>
        protected readonly SemaphoreSlim serviceSemaphore;

        #endregion

        #region Constructor

        /// <summary>
        /// Resolves the handler once at construction, so it must already be registered when a
        /// service is created this way.
        /// </summary>
        public ServiceBase() : this(IoCRegistry.Locate<IErrorHandler>()) { }

        public ServiceBase(IErrorHandler errorHandler)
        {
            this.errorHandler = errorHandler;
            // Initial count 1 lets the first Lock proceed at once; maximum 1 makes a Release while
            // the count is already 1 throw SemaphoreFullException.
            this.serviceSemaphore = new SemaphoreSlim(1, 1);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The wait is asynchronous, and ConfigureAwait(false) lets the caller resume on a
        /// thread-pool thread rather than the captured context. SemaphoreSlim is not reentrant: a
        /// method already holding the lock that awaits Lock again waits on itself forever.
        /// </summary>
        protected virtual async Task Lock() {
            await this.serviceSemaphore.WaitAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Call this once per completed Lock, in a finally block, so an exception in the guarded
        /// work does not leave the semaphore taken and block every later caller.
        /// </summary>
        protected virtual void ReleaseLock() {
            this.serviceSemaphore.Release();
        }

        /// <summary>
        /// Passes no tags; use the overload below to attach tags to the error.
        /// </summary>
        protected virtual void LogError(string message, Exception e = null)
        {
            this.errorHandler?.LogError(this, message, e, null);
        }

        /// <summary>
        /// Tags reach the handler unchanged; passing null gives the same call as the overload
        /// above.
        /// </summary>
        protected virtual void LogError(string message, List<string> tags, Exception e = null)
        {
            this.errorHandler?.LogError(this, message, e, tags);
        }

        /// <summary>
        /// Info and warning forward without any tag list, matching the handler's three-argument
        /// calls.
        /// </summary>
        protected virtual void LogInfo(string message, Exception e = null)
        {
            this.errorHandler?.LogInfo(this, message, e);
        }

        protected virtual void LogWarning(string message, Exception e = null)
        {
            this.errorHandler?.LogWarning(this, message, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each property calls IoCRegistry.Locate on every read and stores nothing, so a replaced
        /// registration is seen on the next access; hold the result in a local when using it
        /// repeatedly within one method.
        /// </summary>
        protected IAnalyticsService AnalyticsService
        {
            get
            {
                return IoCRegistry.Locate<IAnalyticsService>();
            }
        }


        protected IAppPreferencesService AppPreferencesService
        {
            get
            {
                return IoCRegistry.Locate<IAppPreferencesService>();
            }
        }

        protected IConnectivity ConnectivityService
        {
            get
            {
                return IoCRegistry.Locate<IConnectivity>();
            }
        }

        protected IInternalStorageService InternalStorageService
        {
            get
            {
                return IoCRegistry.Locate<IInternalStorageService>();
            }
        }

        protected ILocalPreferences LocalPreferences
        {
            get
            {
                return IoCRegistry.Locate<ILocalPreferences>();
            }
        }

        protected ILocalize Localize
        {
            get
            {
                return IoCRegistry.Locate<ILocalize>();
            }
        }

        protected INotificationService Notifier
        {
            get
            {
                return IoCRegistry.Locate<INotificationService>();
            }
        }

        protected IRestService RestService
        {
            get
            {
                return IoCRegistry.Locate<IRestService>();
            }
        }

        protected IRepositoryService Repo
        {
            get
            {
                return IoCRegistry.Locate<IRepositoryService>();
            }
        }

        protected ISystemInfoService SystemInfoService
        {
            get
            {
                return IoCRegistry.Locate<ISystemInfoService>();
            }
        }

        protected ITimeProvider TimeProvider
        {
            get
            {
                return IoCRegistry.Locate<ITimeProvider>();
            }
        }

        protected IIdmUserProfileService UserProfileService
        {
            get
            {
                return IoCRegistry.Locate<IIdmUserProfileService>();
            }
        }

        protected IActivityService ActivityService
        {
            get
            {
                return IoCRegistry.Locate<IActivityService>();
            }
        }

        protected IHealthKitService HealthKitService
        {
            get
            {
                return IoCRegistry.Locate<IHealthKitService>();
            }
        }

        protected IBDNavigationService NavigationService
        {
            get
            {
                return IoCRegistry.Locate<IBDNavigationService>();
            }
        }

        protected IDeviceManager DeviceManager
        {
            get
            {
                return IoCRegistry.Locate<IDeviceManager>();
            }
        }

        protected IHealthMonitorService HealthMonitorService
        {
            get
            {
                return IoCRegistry.Locate<IHealthMonitorService>();
            }
        }

        protected IPersonalDataService PersonalDataService
        {
            get
            {
                return IoCRegistry.Locate<IPersonalDataService>();
            }
        }

        protected IBGEventDataService BGEventDataService
        {
            get
            {
                return IoCRegistry.Locate<IBGEventDataService>();
            }
        }

        protected IMessageQueue MessageQueue
        {
            get
            {
                return IoCRegistry.Locate<IMessageQueue>();
            }
        }

        protected IFeatureEnabledService FeatureEnabledService
        {
            get
            {
                return IoCRegistry.Locate<IFeatureEnabledService>();
            }
        }

        protected IRemindersManager RemindersManager
        {
            get
            {
                return IoCRegistry.Locate<IRemindersManager>();
            }
        }

        /// <summary>
        /// Not cached here, unlike the lazily cached config builder in RegionInformationService.
        /// </summary>
        protected IConfigBuilder ConfigBuilder
        {
            get
            {
                return IoCRegistry.Locate<IConfigBuilder>();
            }
        }

        protected IIDMDefaults IDMDefaults
        {
            get
            {
                return IoCRegistry.Locate<IIDMDefaults>();
            }
        }

        protected IIdmDeviceService IdmDeviceService
        {
            get
            {
                return IoCRegistry.Locate<IIdmDeviceService>();
            }
        }

        protected IAmplitudeService AmplitudeService
        {
            get
            {
                return IoCRegistry.Locate<IAmplitudeService>();
            }
        }

        #endregion
    }
}
