/*
 * Exercises the app's system info, connectivity, preference, share and mail services over
 * Xamarin.Essentials on Android, with one data folder created fresh for the test class. The
 * connectivity and share tests change process-wide state, the network's WiFi flag and a listener
 * on started activities, and put it back in finally blocks. The collection attribute keeps these
 * tests from running alongside others in the same collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Droid.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Services.Net;
using LANBEREX.Common.Mobile.Services.System;
using LANBEREX.Common.Mobile.Utils;
using Pelnoro.Tests.Droid;
using Xunit;

namespace Pelnoro.Tests.Essentials
{
    /// <summary>The app's services over Xamarin.Essentials, on the Android stand-in.</summary>
    [Collection("Pelnoro.Droid")]
    public class EssentialsTests
    {
        static EssentialsTests()
        {
            // A fresh folder keeps shared preferences from earlier runs out, which the first-run
            // and no-previous-version checks below depend on.
            Context.DataDirectory = Path.Combine(Path.GetTempPath(), "pelnoro-essentials-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public async Task SystemInfoReportsTheAppAndPhoneAndTracksTheVersionLaunched()
        {
            var system = new SystemInfoNativeService();
            var version = system.GetApplicationVersion();

            // The start compares the version with the unsupported ones as a System.Version.
            Assert.Equal(version, new Version(version.Split('-').First()).ToString());
            // GetApplicationVersion(true) must give exactly two dot-separated parts, such as 1.4;
            // 1.4.2 would fail.
            Assert.Equal(2, system.GetApplicationVersion(true).Split('.').Length);
            Assert.Equal("Android", system.GetOsName());
            Assert.Equal(Android.OS.Build.VERSION.Release, system.GetOsVersion());
            // The test body runs off the main loop, so this is false here, and it must be true
            // inside MainLoop.Run.
            Assert.False(system.IsOnMainThread());
            var onMain = false;
            await MainLoop.Run(() => onMain = system.IsOnMainThread());
            Assert.True(onMain);

            system.EnableVersionTracking();
            Assert.True(system.GetApplicationFirstRunOnVersion());
            Assert.Null(system.GetApplicationPreviousVersion());
            // Version tracking keeps its record in the Essentials preferences file under the data
            // folder set above.
            Assert.Contains(version, File.ReadAllText(Path.Combine(Context.DataDirectory, "shared_prefs", "Xamarin.Essentials.VersionTracking.xml")));
        }

        [Fact]
        public async Task ConnectivityServiceHearsTheNetworkGoAndComeBack()
        {
            // Switching WiFi on this manager drives the service's connectivity events.
            var network = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            var connectivity = new ConnectivityService();
            var changes = new List<ConnectivityChangedEventArgs>();
            connectivity.ConnectivityChanged += (s, e) => changes.Add(e);
            Assert.True(connectivity.IsConnected);
            Assert.True(connectivity.IsWifiConnected);
            try
            {
                network.WifiConnected = false;
                // An empty main-loop run lets the change reach the service before the asserts;
                // Single requires exactly one event for the drop.
                await MainLoop.Run(() => { });
                Assert.False(connectivity.IsConnected);
                Assert.Equal(NetworkAccess.None, changes.Single().NetworkAccess);
                Assert.Empty(changes.Single().ConnectionTypes);
            }
            finally
            {
                // Restored even when an assert fails, so later tests start with the network up.
                network.WifiConnected = true;
            }
            await MainLoop.Run(() => { });
            Assert.True(connectivity.IsConnected);
            Assert.Equal(NetworkAccess.Internet, changes.Last().NetworkAccess);
            Assert.Equal(new[] { ConnectionType.WiFi }, changes.Last().ConnectionTypes);
        }

        [Fact]
        public void BleUserPreferencesKeepEachTypeInTheAppsPreferences()
        {
            var when = new DateTimeOffset(2024, 3, 5, 14, 7, 9, TimeSpan.FromHours(1));
            IBleUserPreferences prefs = new BleUserPreferences();
            prefs.SetBoolean("paired", true);
            prefs.SetDateTime("synced", when);
            // 0.1 + 0.2 is not exactly 0.3 in binary, so exact equality on read-back shows the
            // double keeps its full precision.
            prefs.SetDouble("ratio", 0.1 + 0.2);
            prefs.SetFloat("scale", 1.5f);
            prefs.SetInt("count", 3);
            // Five billion is above int's maximum of 2,147,483,647, so it only comes back intact
            // if it is kept as a long.
            prefs.SetLong("record", 5_000_000_000L);
            prefs.SetString("meter", "C1:02");
            // After removal, GetInt returns the default passed to it, 7.
            prefs.RemoveObject("count");

            // A second instance reads what the first wrote, so the values live in the app's
            // preferences rather than in the object.
            IBleUserPreferences again = new BleUserPreferences();
            Assert.True(again.GetBoolean("paired"));
            Assert.Equal(when.DateTime, again.GetDateTime("synced", DateTimeOffset.MinValue));
            Assert.Equal(0.1 + 0.2, again.GetDouble("ratio"));
            Assert.Equal(1.5f, again.GetFloat("scale"));
            Assert.Equal(7, again.GetInt("count", 7));
            Assert.Equal(5_000_000_000L, again.GetLong("record"));
            Assert.Equal("C1:02", again.GetString("meter"));
            Assert.True(again.KeyExists("meter"));
            again.RemoveAll();
            Assert.False(again.KeyExists("meter"));
        }

        [Fact]
        public async Task TheReportIsSharedAndTheArticleMailedThroughAnotherApp()
        {
            var started = new List<Intent>();
            Action<Intent> otherApp = started.Add;
            // Collects the intents started for other apps; the handler is removed in finally so
            // later tests don't add to this list.
            Context.ExternalActivityStarted += otherApp;
            try
            {
                var report = Path.Combine(Application.Context.CacheDir.AbsolutePath, "report.pdf");
                await new ShareService().Share("Report", report);
                EmailHelper.SendEmailMessage("Carb counting", "<p>Count the carbs.</p>");
            }
            finally
            {
                Context.ExternalActivityStarted -= otherApp;
            }

            // The share starts first, as a chooser titled Report wrapping an ACTION_SEND with the
            // file's stream, and the mail follows as a mailto intent carrying the subject and the
            // HTML as text.
            var chooser = started[0];
            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal("Report", chooser.GetStringExtra(Intent.ExtraTitle));
            Assert.Equal(Intent.ActionSend, send.Action);
            Assert.EndsWith("/cache/report.pdf", send.GetParcelableExtra(Intent.ExtraStream).ToString());
            var mail = started[1];
            Assert.Equal("mailto:", mail.DataString);
            Assert.Equal("Carb counting", mail.GetStringExtra(Intent.ExtraSubject));
            Assert.Equal("<p>Count the carbs.</p>", mail.GetStringExtra(Intent.ExtraText));
        }
    }
}
