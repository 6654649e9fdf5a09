/*
 * Boots the Android process: OnCreate hooks an unhandled-exception handler, adds a platform log
 * sink, attaches the Raygun crash reporter and wires its SendingMessage event, then registers this
 * class for activity lifecycle callbacks and fills the IoCRegistry with platform implementations.
 * Registration is guarded by a static flag, so a second call only logs a warning. This happens,
 * for example, when RegisterServicesInBackground is called from a host with its own application
 * class. Before each Raygun report is sent, the handler adds an environment tag and attaches
 * recent log messages as indented JSON. Unhandled exceptions are reported with country and culture
 * tags when configuration can be resolved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Runtime;
using Android.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Android.OS;
using LANBEREX.Common.Droid.Effects.Touch;
using LANBEREX.Common.Droid.Services;
using LANBEREX.Common.Droid.Services.Alerts;
using LANBEREX.Common.Droid.Services.Phone;
using LANBEREX.Common.Droid.Services.Reporting;
using LANBEREX.Common.Droid.Services.SystemService;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Factories;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.Phone;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.Log;
using LANBEREX.IDM.Mobile.Serialization;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.Camera;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Resources;
using Pelnoro.Droid.Auth;
using Pelnoro.Droid.Services;
using Pelnoro.Droid.Services.Alerts;
using Pelnoro.Services;
using Mindscape.Raygun4Net;
using Newtonsoft.Json;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Droid;
using LANBEREX.BLE.Droid.Location;
using IdentityModel.OidcClient.Browser;
using static LANBEREX.Common.Mobile.Services.Alerts.Droid.NotificationPlatformDroid;

namespace Pelnoro.Droid
{
    // Marks this class as the application object that Android creates for the process before any
    // activity.
    [Application()]
#pragma warning disable CS0618 // Type or member is obsolete
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
#pragma warning restore CS0618 // Type or member is obsolete
    {
        /// <summary>
        /// Static, so it holds for the whole process. The first RegisterServices call sets it to
        /// true and it is never reset.
        /// </summary>
        private static bool HaveRegisteredServices = false;

        /// <summary>
        /// Constructor used by Xamarin.Android to wrap an existing Java object from its JNI handle.
        /// It only forwards to the base class.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
            : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            // Register a handler for unhandled exceptions BEFORE creating Raygun.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // The exception handler is attached before this point, but reporting depends on
            // RaygunClient.Current. Before Attach runs, the handler's null-conditional Send has no
            // client to send through.
            base.OnCreate();

            // Logging support in the common project can be handled with this platform-specific sink.
            // NOTE: We add the sinks before creating Raygun, which will capture any 
            //       that would have been logged in the Raygun constructor.
            Logging.AddSinkStatic(new LANBEREX.Common.Droid.LogSinkDroid());

            // Attach must run before the subscription below, because RaygunClient.Current
            // is only set by Attach.
            RaygunClient.Attach(LANBEREX.Common.Droid.Services.Reporting.RaygunService.APP_KEY);
            RaygunClient.Current.SendingMessage += RaygunClient_SendingMessage;

            // Registers this instance for the activity callbacks implemented below. OnTerminate
            // removes the registration.
            RegisterActivityLifecycleCallbacks(this);

            // Runs after the log sink and Raygun are set up. Log output produced during
            // registration and the final ConfigBuilder.Build call therefore reaches the sink.
            RegisterServices(Context);
        }

        /// <summary>
        /// Builds the tag list for a crash report: always "UnhandledException", plus REGION-,
        /// COUNTRY- and LANGUAGE- tags when those values are available. With SelectedCountry "DE"
        /// and culture "de-DE", the tags are UnhandledException, REGION-DE, COUNTRY-DE and
        /// LANGUAGE-de-DE.
        /// </summary>
        static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so the as-cast yields null when the thrown
            // object is not an Exception. That value is still passed to Send.
            var ex = e.ExceptionObject as Exception;
            var customTags = new List<string>
            {
                "UnhandledException"
            };

            // Anything that throws in this block, including a null config builder dereferenced on
            // the next lines, is swallowed by the catch. The report then goes out with whatever
            // tags were added before the failure.
            try
            {
                var configBuilder = IoCRegistry.Locate<LANBEREX.IDM.Mobile.Config.IConfigBuilder>(false, false);
                var region = configBuilder.SelectedCountry;
                var countryCode = configBuilder.SelectedCountry;
                // CurrentCulture.Name is the empty string for the invariant culture. The
                // whitespace check below then skips the LANGUAGE tag.
                var languageCode = CultureInfo.CurrentCulture.Name;

                // A tag is added only for a non-blank value, so missing configuration leaves just
                // the fixed tag.
                if (!string.IsNullOrWhiteSpace(region))
                    customTags.Add($"REGION-{region}");
                if (!string.IsNullOrWhiteSpace(countryCode))
                    customTags.Add($"COUNTRY-{countryCode}");
                if (!string.IsNullOrWhiteSpace(languageCode))
                    customTags.Add($"LANGUAGE-{languageCode}");
            }
            catch (Exception)
            {
                // Ensure that we send report even if I11n fails to resolve.
            }

            // Null-conditional call: when no Raygun client is attached, nothing is sent.
            RaygunClient.Current?.Send(ex, customTags);
        }
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // The base handler runs first, so the app locale from Localize is reapplied on top of
            // the new configuration.
            base.OnConfigurationChanged(newConfig);
            LANBEREX.Common.Droid.Localize.UpdateContextLocale(this);
        }
        /// <summary>
        /// Enriches every outgoing Raygun message. A message with null Details passes through
        /// unchanged.
        /// </summary>
        private void RaygunClient_SendingMessage(object sender, RaygunSendingMessageEventArgs e)
        {
            if (e != null && e.Message != null && e.Message.Details != null)
            {
                // Creates the tag list when the message has none, so the Add below does not throw.
                if (e.Message.Details.Tags == null)
                    e.Message.Details.Tags = new List<string>();

                // Added per message, so this tag appears together with any tags supplied at Send
                // time, such as the crash tags above.
                e.Message.Details.Tags.Add(RaygunServiceBase.RAYGUN_ENVIORNMENT);

                string logText = "";
                try
                {
                    // This resolver drops RuntimeException.LocalizedMessage from serialization.
                    // ReferenceLoopHandling.Ignore skips properties that would loop back to an
                    // object already being written.
                    var newContract = new PropertyRenameAndIgnoreSerializerContractResolver();

                    newContract.IgnoreProperty(typeof(Java.Lang.RuntimeException), nameof(Java.Lang.RuntimeException.LocalizedMessage));
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        ContractResolver = newContract,
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    };
                    //get log and serialize with json settings passed in. 
                    logText = Newtonsoft.Json.JsonConvert.SerializeObject(Logging.GetLastMessages(), Newtonsoft.Json.Formatting.Indented, settings);
                }
                catch (Exception ex)
                {
                    // If serialization fails, logText stays empty and the error is logged. A "Log"
                    // entry with an empty string is still attached below.
                    Logging.Error($"Error converting log \n {ex.Message}");
                }
                // Reuses the existing custom data dictionary, or creates a new one and stores it
                // on the message before adding to it.
                var customData = e.Message?.Details?.UserCustomData;
                if (customData == null)
                {
                    customData = new Dictionary<string, object>();
                    e.Message.Details.UserCustomData = customData;
                }
                e.Message.Details.UserCustomData.Add("Log", logText);
            }
        }
        /// <summary>
        ///     Registers the services. Only execute this once and in a place that is guaranteed to run only once!
        /// </summary>
        /// <param name="context">Android context.</param>
        internal static void RegisterServices(Context context)
        {
            /// This is an device independent way of supporting TouchEffect. Attached properties support
            /// only a subset of events offered by the standard gesture recognizers. If any additional events
            /// would be required, switch to device dependent implementation.
            TouchEffect.Init();
            // This line and TouchEffect.Init sit outside the guard, so they run on every call,
            // including repeated ones.
            Couchbase.Lite.Support.Droid.Activate(context);
            if (!HaveRegisteredServices)
            {
                // The flag is set before anything is registered. If registration throws partway
                // through, later calls still skip it.
                HaveRegisteredServices = true;

                // The factory lambda resolves its dependencies when IRaygunService is located, not
                // now. ISystemInfoService, registered further down, is therefore available by
                // then.
                IoCRegistry.Register<IRaygunService>(() => new RaygunService(IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.SystemService.ISystemInfoService>(), IoCRegistry.Locate<IRegionInformationService>()));
                IoCRegistry.Register<LANBEREX.IDM.Mobile.Services.SystemService.IErrorHandler, LANBEREX.IDM.Mobile.Services.SystemService.ErrorHandler>();
                // Provide an implementation of ILoggerFactory (e.g. Microsoft.Extensions.Logging.LoggerFactory) to enable logging for the Docstore.
                var logFactory = new LogFactory();
                // The single LogFactory instance is returned by every Locate of ILoggerFactory and
                // is also passed directly to DocstoreLogger.
                IoCRegistry.Register<Microsoft.Extensions.Logging.ILoggerFactory>(() => logFactory);
                IoCRegistry.Register<Microsoft.Extensions.Logging.ILogger, LoggerAdapter>();
                DocstoreLogger.Initialize(logFactory);

                IoCRegistry.Register<ISecureStorageService, SecureStorageDroid>();
                IoCRegistry.Register<IInternalStorageService>(() => new InternalStorageService());
                IoCRegistry.Register<IHttpClientFactory, HttpClientFactory>();

                IoCRegistry.Register<ITextToSpeechService, TextToSpeechService>();
                IoCRegistry.Register<ISystemInfoService>(() => new SystemInfoNativeService());
                IoCRegistry.Register<IThreadService, ThreadServiceDroid>();
                IoCRegistry.Register<IAppStateService, AppStateService>();
                IoCRegistry.Register<LANBEREX.Common.Mobile.Core.Services.SystemService.IFontRetrievalService, FontRetrievalService>();

                // BLE Dependencies
                IoCRegistry.Register<IBLEDialogProviderFactory, BleDialogProviderFactory>();
                IoCRegistry.Register<IBLEDialogProvider, BleDialogProvider>();
                IoCRegistry.Register(() => new Lazy<IBLEDialogProviderFactory>(() => new BleDialogProviderFactory()));
                IoCRegistry.Register<ISettingsNavigation, DroidSettingsNavigation>();
                IoCRegistry.Register<ILocationServicesManager, AndroidLocationServicesManager>();
                // The factory looks up ILocationServicesManager and ISettingsNavigation each time
                // it runs, then builds DroidBLEManager from them.
                IoCRegistry.Register<IBluetoothManager>(() =>
                {
                    var locationServicesManager = IoCRegistry.Locate<ILocationServicesManager>();
                    var settingsNavigation = IoCRegistry.Locate<ISettingsNavigation>();
                    return new DroidBLEManager(locationServicesManager, settingsNavigation);
                });

                IoCRegistry.Register<ICameraPermissionManager, CameraPermissionManagerDroid>();
                // Every ILocalize this factory returns has already loaded its configuration from
                // LocalizeConfigStore.
                IoCRegistry.Register<ILocalize>(() =>
                {
                    var localize = new LANBEREX.Common.Droid.Localize();
                    localize.InitAndLoadConfiguration(new LANBEREX.IDM.Mobile.Services.Data.LocalizeConfigStore());
                    return localize;
                });

                IoCRegistry.Register<IHealthKitNativeService, HealthKitNativeService>();
                IoCRegistry.Register<LANBEREX.IDM.Mobile.Services.ThirdParties.ICaldaraNativeService, CaldaraNativeService>();

                IoCRegistry.Register<IBrowser, ChromeCustomBrowser>();

                IoCRegistry.Register<IRetryAlert, RetryAlertDroid>();
                // Defines two notification categories, "default" and "persistent", with names and
                // descriptions translated when the factory runs. It uses the context captured from
                // this RegisterServices call.
                IoCRegistry.Register<INotificationPlatform>(() =>
                {
                    var notificationCategories = new List<NotificationCategory>();
                    notificationCategories.Add(new NotificationCategory(
                        "default",
                        BundleResourceManager.Translate("NotificationCategoryDefault"),
                        NotificationImportance.High)
                        {
                            DisplayDescription = BundleResourceManager.Translate("NotificationCategoryDefaultDescription"),
                            LockscreenVisibility = NotificationVisibility.Public,
                            ShowBadge = false
                        });

                    // Constructed with Default importance, but the object initializer runs after
                    // the constructor, so Importance ends up Low.
                    notificationCategories.Add(new NotificationCategory(
                        "persistent",
                        BundleResourceManager.Translate("NotificationCategorySyncStatus"),
                        NotificationImportance.Default)
                        {
                            DisplayDescription = BundleResourceManager.Translate("NotificationCategorySyncStatusDescription"),
                            LockscreenVisibility = NotificationVisibility.Public,
                            Importance = NotificationImportance.Low,
                            ShowBadge = false
                        });
                    return new RalrenorNotifierDroid(context, notificationCategories);
                });

                IoCRegistry.Register<IPhoneDialer, PhoneDialerAndroid>();

                // Registers two ILogSink implementations, under the names "cb" and "raygun".
                IoCRegistry.RegisterMulti<ILogSink, CouchbaseSink>("cb");
                IoCRegistry.RegisterMulti<ILogSink, RaygunSink>("raygun");
                IoCRegistry.Register<global::ITextSizeService, Pelnoro.Droid.Services.TextSizeService>();

                IoCRegistry.Register<LANBEREX.Common.Mobile.Core.Services.SystemService.IScreenSizeService, ScreenSizeService>();
                IoCRegistry.Register<IFacebookService, FacebookService>();
                IoCRegistry.Register<IAppsFlyerService, AppsFlyerService>();
                IoCRegistry.Register<IAdvertisingService, AdvertisingService>();
                IoCRegistry.Register<LANBEREX.IDM.Mobile.Services.EventLogService.IEventLogService, Pelnoro.Droid.Services.EventLogService>();
                IoCRegistry.Register<LANBEREX.IDM.Mobile.Services.IStatusBarStyleService, StatusBarStyleService>();

                IoCRegistry.Register<ILocalPreferences, LANBEREX.Common.Mobile.Services.SystemService.LocalPreferences>();
                IoCRegistry.Register<IFeatureFlagService, FeatureFlagService>();

                IoCRegistry.Register<IRestService, RestService>();
                // Must be registered before the Locate below. OnUnhandledException also locates
                // this service to read SelectedCountry for crash tags.
                IoCRegistry.Register<LANBEREX.IDM.Mobile.Config.IConfigBuilder, LANBEREX.IDM.Mobile.Config.ConfigBuilder>();
                IoCRegistry.Register<ILaunchDarklyService, LaunchDarklyService>();

                // Configuration is built once per process, as the last step of the first
                // registration.
                var configBuilder = IoCRegistry.Locate<LANBEREX.IDM.Mobile.Config.IConfigBuilder>();
                configBuilder.Build();
            }
            else
            {
                // Reached on every call after the first. Only the unguarded setup above it has
                // run.
                Logging.Warn("Aborted attempt to register services twice.");
            }
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Removes the lifecycle registration made in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        #region Device Orientation

        /// <summary>
        /// Required by IActivityLifecycleCallbacks. This handler and the six below have empty
        /// bodies.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        #endregion Device Orientation

        /// <summary>
        ///     Used by exhibits that use our services but have their own application mixin.
        /// </summary>
        public static void RegisterServicesInBackground(Context context)
        {
            // Calls RegisterServices directly on the calling thread. If OnCreate has already
            // registered, only TouchEffect and Couchbase setup run and a warning is logged.
            RegisterServices(context);
        }
    }

}
