using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Contentful.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.Factories;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Droid.Services.SystemService;
using LANBEREX.Common.Mobile.Services.Auth;
using LANBEREX.Common.Mobile.Services.System;
using LANBEREX.Common.Mobile.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Analytics;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Chat;
using LANBEREX.IDM.Mobile.Services.Cognitive;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.EventLogService;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Services.ThirdParties.Common;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Services.Workflow;
using LANBEREX.IDM.Mobile.Utils.Log;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using LaunchDarkly.Sdk.Client;
using Microsoft.AspNetCore.Builder;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    /// <summary>
    /// The app's services joined as App and MainApplication register them, against the servers
    /// stand-in started in-process, the LaunchDarkly stand-in reading a copy of its flags file and
    /// the Contentful stand-in reading its content folder, with 003's platform services on the
    /// Android stand-in. What the user and the Forms pages do (answering alerts, page navigation),
    /// the network state and the device's details are recording fakes.
    /// </summary>
    public sealed class AppHost : IAsyncDisposable
    {
        public readonly Fake<IBDNavigationService> Navigation;
        public readonly Fake<INotificationPlatform> Alerts;
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelnoro-vm-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Which button an alert is answered with; the first confirming one unless set.</summary>
        public Func<AlertEventArgs, AlertButtonConfig> AnswerAlert = e =>
            e.Buttons.FirstOrDefault(b => b.ButtonType == AlertButtonType.Confirm) ?? e.Buttons.FirstOrDefault();

        readonly WebApplication servers;

        AppHost(WebApplication servers)
        {
            this.servers = servers;
            Navigation = Fake<IBDNavigationService>.Create(out var navigation);
            Alerts = Fake<INotificationPlatform>.Create(out var alerts);
            Alerts.Handlers["Alert"] = a =>
            {
                var e = (AlertEventArgs)a[0];
                AnswerAlert(e)?.ButtonAction?.Invoke();
                return null;
            };

            IdmServices.ResetContainer();
            Register(navigation, alerts);
        }

        public string Url => servers.Urls.Single();

        public IdmUser User { get; private set; }

        public static T Locate<T>() where T : class => IoCRegistry.Locate<T>();

        /// <summary>Starts the servers and the app; flags beyond the shipped ones are added to its flags file.</summary>
        public static async Task<AppHost> Start(Dictionary<string, object> flags = null)
        {
            var servers = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await servers.StartAsync();
            var host = new AppHost(servers);
            var shipped = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "Servers", "flags.json"))
                .Replace("http://127.0.0.1:5080", host.Url).Replace("file:///tmp/pelnoro/sync", new Uri(Path.Combine(host.Folder, "sync")).ToString()));
            foreach (var flag in flags ?? new Dictionary<string, object>())
            {
                shipped[flag.Key] = Newtonsoft.Json.Linq.JToken.FromObject(flag.Value);
            }

            LdClient.FlagsFile = Path.Combine(host.Folder, "flags.json");
            File.WriteAllText(LdClient.FlagsFile, shipped.ToString());
            ContentfulClient.ContentFolder = Path.Combine(Root, "stubs", "Servers", "content");
            // Forms on the headless platform, with the App resources the view models read.
            Xamarin.Forms.Forms.Init(null, null);
            Xamarin.Forms.Application.Current = new Xamarin.Forms.Application();
            foreach (var color in new[] { "Gray12Color", "Accent12Color", "Primary2Color", "DefaultTextColor" })
            {
                Xamarin.Forms.Application.Current.Resources[color] = Xamarin.Forms.Color.Gray;
            }

            Xamarin.Forms.Application.Current.Resources["HTMLTextPadding"] = 16;
            Xamarin.Forms.Application.Current.Resources["StandardFont"] = 16.0;
            Locate<IConfigBuilder>().Build();
            // The app's strings take the phone's culture when first read (MainApplication reads its
            // notification channel names).
            LANBEREX.IDM.Mobile.Resources.BundleResourceManager.ResetCultureInfo();
            return host;
        }

        /// <summary>
        /// A user signed in on this phone before: the user lookup, profile and stats documents that
        /// the sync server holds for them are in the opened local store, saved in their channels.
        /// </summary>
        public async Task<IdmUser> SignedIn(string nickname = "Ann")
        {
            await RegionChosen();
            var lookupId = "lookup-" + Guid.NewGuid().ToString("N");
            User = new IdmUser("user-" + Guid.NewGuid().ToString("N")) { NickName = nickname, InformalGivenName = nickname };
            var docstore = Locate<IDocstoreManager>();
            if (!await docstore.Initialize(lookupId, "key"))
            {
                throw new InvalidOperationException("The local store did not open");
            }

            docstore.ConfigureChannelsForSave(User.Id, lookupId);
            var repo = Locate<IRepositoryService>();
            repo.SelectedCountry = "US";
            await repo.SaveAsync(new UserLookup(lookupId, User.Id));
            await repo.SaveAsync(User);
            await repo.SaveAsync(new UserStats(User));
            return User;
        }

        /// <summary>The region chosen on first start.</summary>
        public static Task RegionChosen() => Locate<IConfigBuilder>().SetRegion(Locate<IConfigBuilder>().RegionList.First(r => r.Country == "US"));

        /// <summary>A view model as a page creates it, after navigation to it with these parameters.</summary>
        public static T Open<T>(object parameters = null) where T : BaseBDViewModel
        {
            IoCRegistry.Register<T>();
            var viewModel = IoCRegistry.Locate<T>();
            viewModel.OnNavigationStarted(parameters);
            viewModel.OnPageAppearing();
            return viewModel;
        }

        /// <summary>Where the app navigated, in order: the view model's name and the parameter passed.</summary>
        public List<(string To, object Parameter)> Navigations
        {
            get
            {
                lock (Navigation.Calls)
                {
                    return Navigation.Calls.Where(c => c.Name.StartsWith("NavigateTo") && c.TypeArgs.Length > 0)
                        .Select(c => (c.TypeArgs[0].Name, c.Args.FirstOrDefault())).ToList();
                }
            }
        }

        /// <summary>Taps a command and waits until the work it started has ended.</summary>
        public static Task Tap<T>(ExclusiveAsyncCommand<T> command, T parameter = default)
        {
            command.Execute(parameter);
            return Until(() => command.CanExecute(null));
        }

        public static async Task Until(Func<bool> condition, int seconds = 10)
        {
            for (var waited = 0; !condition(); waited += 20)
            {
                if (waited > seconds * 1000)
                {
                    throw new TimeoutException("The app did not get there");
                }

                await Task.Delay(20);
            }
        }

        static string Root
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "Pelnoro.sln")))
                {
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                }

                return folder;
            }
        }

        void Register(IBDNavigationService navigation, INotificationPlatform alerts)
        {
            // The phone: MainApplication's platform services (003) on the Android stand-in, with
            // the app's data in this host's folder.
            Android.Content.Context.DataDirectory = Folder;
            IoCRegistry.Register<ISecureStorageService, SecureStorageDroid>();
            IoCRegistry.Register<IInternalStorageService>(() => new InternalStorageService());
            // SystemInfoNativeService reads Xamarin.Essentials' AppInfo, which plain .NET lacks.
            var system = Fake<ISystemInfoService>.Create(out var systemInfo);
            system.Handlers["GetDeviceId"] = a => "test-phone";
            system.Handlers["GetApplicationVersion"] = a => "1.0.0";
            system.Handlers["IsAndroidDevice"] = a => true;
            IoCRegistry.Register(() => systemInfo);
            IoCRegistry.Register<IThreadService, ThreadServiceDroid>();
            IoCRegistry.Register<ILocalize>(() =>
            {
                var localize = new LANBEREX.Common.Droid.Localize();
                localize.InitAndLoadConfiguration(new LocalizeConfigStore());
                return localize;
            });
            IoCRegistry.Register<ILocalPreferences, LocalPreferences>();
            var online = Fake<IConnectivity>.Create(out var connectivity);
            online.Handlers["get_IsConnected"] = a => true;

            IoCRegistry.Register(() => alerts);
            IoCRegistry.Register(() => connectivity);
            IoCRegistry.Register(() => navigation);
            Fake<IEventLogService>.Create(out var eventLog);
            IoCRegistry.Register(() => eventLog);
            Fake<IRaygunService>.Create(out var raygun);
            IoCRegistry.Register(() => raygun);
            Phone<IStatusBarStyleService>();
            Phone<IRetryAlert>();
            Phone<IFacebookService>();
            Phone<IAppsFlyerService>();
            Phone<IHealthKitNativeService>();
            // The Forms app's own services that the view models reach.
            Phone<IFontService>();
            Phone<IGoogleFitService>();

            // MainApplication's shared services.
            IoCRegistry.Register<IErrorHandler, ErrorHandler>();
            var logFactory = new LogFactory();
            IoCRegistry.Register<Microsoft.Extensions.Logging.ILoggerFactory>(() => logFactory);
            IoCRegistry.Register<Microsoft.Extensions.Logging.ILogger, LoggerAdapter>();
            IoCRegistry.Register<IHttpClientFactory, HttpClientFactory>();
            IoCRegistry.Register<LANBEREX.Common.Mobile.Core.Services.FeatureFlag.IFeatureFlagService, FeatureFlagService>();
            IoCRegistry.Register<IRestService, RestService>();
            IoCRegistry.Register<ILaunchDarklyService, LaunchDarklyService>();

            // App.InitCriticalServices.
            IoCRegistry.Register<IRegionInformationService, RegionInformationService>();
            IoCRegistry.Register<IConfigBuilder, ConfigBuilder>();
            IoCRegistry.Register<IMessageQueue, MessageQueue>();
            IoCRegistry.Register<IRepositoryService, RepositoryService>();
            IoCRegistry.Register<IDocstoreManager, DocstoreManager>();
            IoCRegistry.Register<IAppPreferencesService, AppPreferencesService>();
            IoCRegistry.Register<INotificationService, NotificationService>();
            IoCRegistry.Register<IIdmUserProfileService, IdmUserProfileService>();
            IoCRegistry.Register<IIdmDeviceService, IdmDeviceService>();
            IoCRegistry.Register<IBdAuthClient, BdAuthClient>();
            IoCRegistry.Register<ITimeProvider, LANBEREX.IDM.Mobile.Services.SystemService.TimeProvider>();
            IoCRegistry.Register<IAnalyticsService, AnalyticsService>();
            IoCRegistry.Register<ISettingService, SettingService>();
            IoCRegistry.Register<IContentService, ContentService>();
            IoCRegistry.Register<IPersonalDataService, PersonalDataService>();
            IoCRegistry.Register<IBGEventDataService, BGEventDataService>();
            IoCRegistry.Register<IFhirR4MigrationService, FhirR4MigrationService>();
            IoCRegistry.Register<IAuthService, AuthService>();
            IoCRegistry.Register<IAppStateManager, AppStateManager>();
            IoCRegistry.Register<IMD5Service, MD5Service>();
            IoCRegistry.Register<IUserDefaults, UserDefaults>();
            IoCRegistry.Register<IAmplitudeService, AmplitudeService>();
            IoCRegistry.Register<IMasterContentIdLookupService, MasterContentIdLookupService>();
            IoCRegistry.Register<IContentTypeMapper, ContentTypeMapper>();
            IoCRegistry.Register<IContentSelectorService, ContentSelectorService>();
            IoCRegistry.Register<IShareService, ShareService>();
            IoCRegistry.Register<IRemindersManager, RemindersManager>();
            IoCRegistry.Register<IFeatureEnabledService, FeatureEnabledService>();
            IoCRegistry.Register<IProgramService, ProgramService>();
            IoCRegistry.Register<IIDMDefaults, IDMDefaults>();
            IoCRegistry.Register<IAuthenticationService>(() => new AuthenticationService("BdAuthClient.Token"));

            // App.InitOtherServices.
            IoCRegistry.Register<IWorkflowPreprocessorService, WorkflowPreprocessorService>();
            IoCRegistry.Register<IDoseLoggingService, DoseLoggingService>();
            IoCRegistry.Register<IChatService, ChatService>();
            IoCRegistry.Register<IPDFService, PDFService>();
            IoCRegistry.Register<ICSVService, CSVService>();
            IoCRegistry.Register<IExtensionProcessorFactory, ExtensionProcessorFactory>();
            IoCRegistry.Register<IExtensionProcessingService, ExtensionProcessingService>();
            IoCRegistry.Register<IDevicesAndAppsService, DevicesAndAppsService>();
            IoCRegistry.Register<IDeviceManager, DeviceManager>();
            IoCRegistry.Register<ICognitiveService, CognitiveService>();
            IoCRegistry.Register<IGoalsService, GoalsService>();
            IoCRegistry.Register<IQRCodeHandler, QRCodeHandlerService>();
            IoCRegistry.Register<IContentfulService, ContentfulService>();
            IoCRegistry.Register<IHealthKitService, HealthKitService>();
            IoCRegistry.Register<IStepsDataService, StepsDataService>();
            IoCRegistry.Register<IActivityService, ActivityService>();
            IoCRegistry.Register<IBGDataService, BGDataService>();
        }

        static void Phone<T>() where T : class
        {
            Fake<T>.Create(out var service);
            IoCRegistry.Register(() => service);
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                (IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.FeatureFlag.IFeatureFlagService>() as FeatureFlagService)?.Instance?.Dispose();
                // A save the app started in the background may still be writing: let it end.
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        IoCRegistry.Locate<IRepositoryService>(ignoreException: true)?.DeleteLocalStore();
                        break;
                    }
                    catch (IOException) when (attempt < 10)
                    {
                        await Task.Delay(100);
                    }
                }
            }
            finally
            {
                await servers.StopAsync();
                IdmServices.ResetContainer();
                Directory.Delete(Folder, true);
            }
        }
    }

    /// <summary>
    /// The app's services live in one container and read one flags file, and the view models read
    /// the Forms application, so these tests run one at a time with nothing else beside them.
    /// </summary>
    [CollectionDefinition("View models", DisableParallelization = true)]
    public class ViewModelsCollection
    {
    }
}
