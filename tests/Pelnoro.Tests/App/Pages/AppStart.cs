using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Contentful.Core;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LaunchDarkly.Sdk.Client;
using Microsoft.AspNetCore.Builder;
using Pelnoro.Droid;
using Pelnoro.Servers;
using Pelnoro.Tests.Droid;
using IdmServices = Pelnoro.Tests.IDM.IdmServices;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Pages
{
    /// <summary>
    /// The app started as the phone starts it (as examples/AndroidHost does): the servers' stand-in,
    /// then MainApplication.OnCreate and MainActivity.OnCreate on the Android stand-in, with this
    /// start's own app folder, so each start is a first start of a new process.
    /// </summary>
    public sealed class AppStart : IAsyncDisposable
    {
        readonly WebApplication servers;
        public readonly string Folder;
        public Pelnoro.App App { get; private set; }
        public MainActivity Activity { get; private set; }

        AppStart(WebApplication servers, string folder)
        {
            this.servers = servers;
            Folder = folder;
        }

        public static async Task<AppStart> Run()
        {
            // The sync server's folder is this start's own, with the shipped content published in it.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelnoro-app-" + Guid.NewGuid().ToString("N"))).FullName;
            var servers = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0", "--sync", Path.Combine(folder, "sync") });
            await servers.StartAsync();
            var start = new AppStart(servers, folder);
            var url = servers.Urls.Single();
            LdClient.FlagsFile = Path.Combine(start.Folder, "flags.json");
            var shippedFlags = IdmServices.ShippedFile("stubs/Servers/flags.json");
            File.WriteAllText(LdClient.FlagsFile, File.ReadAllText(shippedFlags)
                .Replace("http://127.0.0.1:5080", url).Replace("file:///tmp/pelnoro/sync", new Uri(Path.Combine(start.Folder, "sync")).ToString()));
            ContentfulClient.ContentFolder = Path.Combine(Path.GetDirectoryName(shippedFlags), "content");
            Context.DataDirectory = start.Folder;
            await MainLoop.Run(() =>
            {
                NewProcess();
                new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
                start.Activity = new MainActivity { Intent = new Intent("android.intent.action.MAIN") };
                start.Activity.PerformCreate(null);
                start.App = Pelnoro.App.Instance;
            });
            return start;
        }

        /// <summary>
        /// A new process of the app: an empty container, MainApplication's services not yet
        /// registered (it registers them once a process), no App yet and the user's data storage
        /// not yet initialized.
        /// </summary>
        internal static void NewProcess()
        {
            IdmServices.ResetContainer();
            typeof(MainApplication).GetField("HaveRegisteredServices", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(Pelnoro.App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(LANBEREX.IDM.Mobile.AppStateManager).GetField("_hasInitializedDataStorage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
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

        /// <summary>Whether the element and all that hold it are visible.</summary>
        public static bool Shown(Element element) => !(element is VisualElement visual) || (visual.IsVisible && Shown(element.Parent));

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
            await servers.DisposeAsync();
            await DeleteFolder(Folder);
        }

        /// <summary>
        /// Deletes the app's folder once the app has stopped writing into it: a save it started
        /// before its services were reset may still be ending.
        /// </summary>
        internal static async Task DeleteFolder(string folder)
        {
            for (var attempt = 0; Directory.Exists(folder); attempt++)
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException) when (attempt < 50)
                {
                    await Task.Delay(100);
                }
            }
        }
    }
}
