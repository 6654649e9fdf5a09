using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Contentful.Core;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Factories;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.EventLogService;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.Log;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LaunchDarkly.Sdk.Client;
using Microsoft.AspNetCore.Builder;
using Pelnoro.Servers;
using Pelnoro.Tests.Droid;
using IdmServices = Pelnoro.Tests.IDM.IdmServices;
using Pelnoro.Tests.IDM.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Pelnoro.Tests.App.Pages
{
    /// <summary>
    /// The app started as the phone starts it: the servers' stand-in, the platform services that
    /// MainApplication registers (the phone's own ones as fakes), Forms on the Android stand-in's
    /// headless platform, then App loaded by an activity.
    /// </summary>
    public sealed class AppStart : IAsyncDisposable
    {
        readonly WebApplication servers;
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelnoro-app-" + Guid.NewGuid().ToString("N"))).FullName;
        public Pelnoro.App App { get; private set; }

        AppStart(WebApplication servers) => this.servers = servers;

        public static async Task<AppStart> Run()
        {
            var servers = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await servers.StartAsync();
            var start = new AppStart(servers);
            var url = servers.Urls.Single();
            LdClient.FlagsFile = Path.Combine(start.Folder, "flags.json");
            var shippedFlags = IdmServices.ShippedFile("stubs/Servers/flags.json");
            File.WriteAllText(LdClient.FlagsFile, File.ReadAllText(shippedFlags)
                .Replace("http://127.0.0.1:5080", url).Replace("file:///tmp/pelnoro/sync", new Uri(Path.Combine(start.Folder, "sync")).ToString()));
            ContentfulClient.ContentFolder = Path.Combine(Path.GetDirectoryName(shippedFlags), "content");
            await MainLoop.Run(() =>
            {
                IdmServices.ResetContainer();
                start.RegisterPhone();
                Forms.Init(Android.App.Application.Context, null);
                Pelnoro.App.InitWithNavTarget(null);
                start.App = Pelnoro.App.Instance;
                new Activity().Load(start.App);
            });
            return start;
        }

        /// <summary>The page on top of the app's navigation page.</summary>
        public Page CurrentPage => ((NavigationPage)App.MainPage).CurrentPage;

        /// <summary>The view of the current page with this AutomationId.</summary>
        public T Find<T>(string automationId) where T : Element => Find<T>(CurrentPage, automationId);

        static T Find<T>(Element element, string automationId) where T : Element
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T match && match.AutomationId == automationId)
                {
                    return match;
                }
                var found = Find<T>(child, automationId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static Task<T> OnMainLoop<T>(Func<T> read)
        {
            T result = default;
            return MainLoop.Run(() => { result = read(); }).ContinueWith(t => { t.GetAwaiter().GetResult(); return result; });
        }

        public static async Task Until(Func<bool> condition, int seconds = 15)
        {
            for (var waited = 0; !await OnMainLoop(condition); waited += 50)
            {
                if (waited > seconds * 1000)
                {
                    throw new TimeoutException("The app did not get there");
                }
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// MainApplication's services: the phone's own ones as fakes (MainActivity's speech
        /// service among them), then its shared ones.
        /// </summary>
        void RegisterPhone()
        {
            var preferences = new Dictionary<string, object>();
            var prefs = Fake<ILocalPreferences>.Create(out var localPreferences);
            prefs.Handlers["Get"] = a => preferences.TryGetValue((string)a[0], out var value) ? value : a[1];
            prefs.Handlers["Set"] = a => preferences[(string)a[0]] = a[1];
            var secrets = new Dictionary<string, string>();
            var secure = Fake<ISecureStorageService>.Create(out var secureStorage);
            secure.Handlers["SetAsync"] = a => { secrets[(string)a[0]] = (string)a[1]; return Task.CompletedTask; };
            secure.Handlers["GetAsync"] = a => Task.FromResult(secrets.TryGetValue((string)a[0], out var value) ? value : null);
            var locale = Fake<ILocalize>.Create(out var localize);
            locale.Handlers["GetCurrentCultureInfo"] = a => new CultureInfo("en-US");
            locale.Handlers["GetCountry"] = a => "US";
            locale.Handlers["GetUserSupportedLanguages"] = a => new List<string> { "en-US" };
            Fake<IThreadService>.Create(out var threads).Handlers["InvokeOnMainThread"] = a => { Device.BeginInvokeOnMainThread((Action)a[0]); return null; };
            var system = Fake<ISystemInfoService>.Create(out var systemInfo);
            system.Handlers["GetApplicationVersion"] = a => "1.0.0";
            system.Handlers["IsAndroidDevice"] = a => true;
            Fake<IInternalStorageService>.Create(out var storage).Handlers["DebugListFiles"] = a => Directory.GetFiles(Folder);
            Fake<INotificationPlatform>.Create(out var alerts);
            Fake<IEventLogService>.Create(out var eventLog);
            Fake<IRaygunService>.Create(out var raygun);
            Fake<IStatusBarStyleService>.Create(out var statusBar);
            Fake<ILocationServicesManager>.Create(out var location);
            Fake<IBluetoothManager>.Create(out var bluetooth);
            Fake<IRetryAlert>.Create(out var retryAlert);
            Fake<ISpeechToTextService>.Create(out var speech);
            IoCRegistry.Register(() => localPreferences);
            IoCRegistry.Register(() => secureStorage);
            IoCRegistry.Register(() => localize);
            IoCRegistry.Register(() => threads);
            IoCRegistry.Register(() => systemInfo);
            IoCRegistry.Register(() => storage);
            IoCRegistry.Register(() => alerts);
            IoCRegistry.Register(() => eventLog);
            IoCRegistry.Register(() => raygun);
            IoCRegistry.Register(() => statusBar);
            IoCRegistry.Register(() => location);
            IoCRegistry.Register(() => bluetooth);
            IoCRegistry.Register(() => retryAlert);
            IoCRegistry.Register(() => speech);
            IoCRegistry.Register<IBLEDialogProvider, Pelnoro.Services.BleDialogProvider>();

            IoCRegistry.Register<IErrorHandler, ErrorHandler>();
            var logFactory = new LogFactory();
            IoCRegistry.Register<Microsoft.Extensions.Logging.ILoggerFactory>(() => logFactory);
            IoCRegistry.Register<Microsoft.Extensions.Logging.ILogger, LoggerAdapter>();
            IoCRegistry.Register<IHttpClientFactory, HttpClientFactory>();
            IoCRegistry.Register<IFeatureFlagService, FeatureFlagService>();
            IoCRegistry.Register<IRestService, RestService>();
            IoCRegistry.Register<ILaunchDarklyService, LaunchDarklyService>();
            IoCRegistry.Register<IConfigBuilder, ConfigBuilder>();
            IoCRegistry.Locate<IConfigBuilder>().Build();
        }

        /// <summary>
        /// A user signed in on this phone: the local store open on their documents, as sign-in
        /// leaves it.
        /// </summary>
        public async Task SignIn()
        {
            var lookupId = "lookup-" + Guid.NewGuid().ToString("N");
            var user = new IdmUser("user-" + Guid.NewGuid().ToString("N")) { NickName = "Ann" };
            var docstore = IoCRegistry.Locate<IDocstoreManager>();
            await MainLoop.Run(async () =>
            {
                await IoCRegistry.Locate<IConfigBuilder>().SetRegion(IoCRegistry.Locate<IConfigBuilder>().RegionList.First(r => r.Country == "US"));
                Assert.True(await docstore.Initialize(lookupId, "key"));
                docstore.ConfigureChannelsForSave(user.Id, lookupId);
                var repo = IoCRegistry.Locate<IRepositoryService>();
                repo.SelectedCountry = "US";
                await repo.SaveAsync(new UserLookup(lookupId, user.Id));
                await repo.SaveAsync(user);
                await repo.SaveAsync(new UserStats(user));
            });
        }

        public async ValueTask DisposeAsync()
        {
            await MainLoop.Run(() =>
            {
                IoCRegistry.Locate<IRepositoryService>(ignoreException: true)?.DeleteLocalStore();
                (IoCRegistry.Locate<IFeatureFlagService>(ignoreException: true) as FeatureFlagService)?.Instance?.Dispose();
                IdmServices.ResetContainer();
            });
            await servers.StopAsync();
            Directory.Delete(Folder, true);
        }

        /// <summary>The activity that loads the app, as MainActivity does.</summary>
        sealed class Activity : FormsAppCompatActivity
        {
            public void Load(Application application) => LoadApplication(application);
        }
    }
}
