using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Contentful.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Chat;
using LANBEREX.IDM.Mobile.Services.Cognitive;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Services.ThirdParties.Common;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Services.Workflow;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using LaunchDarkly.Sdk.Client;
using Microsoft.AspNetCore.Builder;
using Pelnoro.Droid;
using Pelnoro.Servers;
using Pelnoro.Services;
using Pelnoro.Tests.App.Pages;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    /// <summary>
    /// The app's services registered by MainApplication and App themselves, against the servers
    /// stand-in started in-process, the LaunchDarkly stand-in reading a copy of its flags file and
    /// the Contentful stand-in reading its content folder, with LANBEREX.Common.Droid's platform services on the
    /// Android stand-in. What the user and the Forms pages do (answering alerts, page navigation),
    /// the network state and the activity's status bar are recording fakes.
    /// </summary>
    public sealed class AppHost : IAsyncDisposable
    {
        public readonly Fake<IBDNavigationService> Navigation;
        public readonly Fake<INotificationPlatform> Alerts;
        public readonly string Folder;

        /// <summary>Which button an alert is answered with; the first confirming one unless set.</summary>
        public Func<AlertEventArgs, AlertButtonConfig> AnswerAlert = e =>
            e.Buttons.FirstOrDefault(b => b.ButtonType == AlertButtonType.Confirm) ?? e.Buttons.FirstOrDefault();

        readonly WebApplication servers;
        LdClient startFlags;

        AppHost(WebApplication servers, string folder)
        {
            this.servers = servers;
            Folder = folder;
            Navigation = Fake<IBDNavigationService>.Create(out _);
            Alerts = Fake<INotificationPlatform>.Create(out _);
            Alerts.Handlers["Alert"] = a =>
            {
                var e = (AlertEventArgs)a[0];
                AnswerAlert(e)?.ButtonAction?.Invoke();
                return null;
            };
        }

        public string Url => servers.Urls.Single();

        public IdmUser User { get; private set; }

        public static T Locate<T>() where T : class => IoCRegistry.Locate<T>();

        /// <summary>Starts the servers and the app; flags beyond the shipped ones are added to its flags file.</summary>
        public static async Task<AppHost> Start(Dictionary<string, object> flags = null)
        {
            // The sync server's folder is this host's own, with the shipped content published in it.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelnoro-vm-" + Guid.NewGuid().ToString("N"))).FullName;
            var servers = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0", "--sync", Path.Combine(folder, "sync") });
            await servers.StartAsync();
            var host = new AppHost(servers, folder);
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
            host.Register();
            Locate<IConfigBuilder>().Build();
            host.startFlags = (Locate<LANBEREX.Common.Mobile.Core.Services.FeatureFlag.IFeatureFlagService>() as FeatureFlagService)?.Instance;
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

        void Register()
        {
            // The phone: MainApplication's services (LANBEREX.Common.Droid's platform ones on the Android stand-in),
            // with the app's data in this host's folder, then App.InitCriticalServices.
            Android.Content.Context.DataDirectory = Folder;
            AppStart.NewProcess();
            MainApplication.RegisterServicesInBackground(Android.App.Application.Context);
            Pelnoro.App.InitCriticalServicesInBackground();

            // The user and the Forms pages, and the network state.
            IoCRegistry.Register(() => (IBDNavigationService)(object)Navigation);
            IoCRegistry.Register(() => (INotificationPlatform)(object)Alerts);
            var online = Fake<IConnectivity>.Create(out var connectivity);
            online.Handlers["get_IsConnected"] = a => true;
            IoCRegistry.Register(() => connectivity);
            // The status bar of the activity, which no page here is shown in.
            Fake<IStatusBarStyleService>.Create(out var statusBar);
            IoCRegistry.Register(() => statusBar);

            // App.InitOtherServices, which only an App runs (and then starts the app's flow).
            IoCRegistry.Register<IWorkflowPreprocessorService, WorkflowPreprocessorService>();
            IoCRegistry.Register<IDoseLoggingService, DoseLoggingService>();
            IoCRegistry.Register<IChatService, ChatService>();
            IoCRegistry.Register<IPDFService, PDFService>();
            IoCRegistry.Register<ICSVService, CSVService>();
            IoCRegistry.Register<IExtensionProcessorFactory, ExtensionProcessorFactory>();
            IoCRegistry.Register<IExtensionProcessingService, ExtensionProcessingService>();
            IoCRegistry.Register<IDevicesAndAppsService, DevicesAndAppsService>();
            IoCRegistry.Register<ICaldaraService, CaldaraService>();
            IoCRegistry.Register<IDeviceManager, DeviceManager>();
            IoCRegistry.Register<ICognitiveService, CognitiveService>();
            IoCRegistry.Register<IGoalsService, GoalsService>();
            IoCRegistry.Register<IQRCodeHandler, QRCodeHandlerService>();
            IoCRegistry.Register<IHealthMonitorService, HealthMonitorService>();
            IoCRegistry.Register<IGoogleFitService, GoogleFitService>();
            IoCRegistry.Register<IContentfulService, ContentfulService>();
            IoCRegistry.Register<IHealthKitService, HealthKitService>();
            IoCRegistry.Register<IStepsDataService, StepsDataService>();
            IoCRegistry.Register<IActivityService, ActivityService>();
            IoCRegistry.Register<IBGDataService, BGDataService>();
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                // The flags client the app started with, which a log out leaves behind, and the one it holds now.
                startFlags?.Dispose();
                try
                {
                    (IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.FeatureFlag.IFeatureFlagService>() as FeatureFlagService)?.Instance?.Dispose();
                }
                catch (Exception)
                {
                    // After a log out the app's services hold none.
                }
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
                await servers.DisposeAsync();
                IdmServices.ResetContainer();
                await AppStart.DeleteFolder(Folder);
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
