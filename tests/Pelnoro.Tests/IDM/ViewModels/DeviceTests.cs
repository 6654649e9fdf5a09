using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using IdentityModel.OidcClient.Browser;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class DeviceTests
    {
        /// <summary>
        /// Where glucose comes from a meter (manual BG logging off), a user who signs in finds the
        /// Accu-Chek meter on the devices page; its pairing, through the app's bridge to the maker's
        /// SDK (the host's stand-in of it), goes through the connect page's steps to the Caldara
        /// licence, which the licence server refuses: pairing fails with the app's alert, and does the
        /// same when the meter is paired again after the connect page has closed.
        /// </summary>
        [Fact]
        public async Task TheDevicesPageOffersTheMeterWhosePairingEndsAtTheRefusedLicence()
        {
            await using var app = await AppHost.Start(new Dictionary<string, object> { ["bg-log-enabled"] = false });
            await AppHost.RegionChosen();
            // Alice's account on the sync server, in her user lookup's channel as the server keeps it.
            var lookupId = Authority.UserLookupId("alice@example.com");
            var channel = new List<string> { lookupId };
            await SignInTests.ServerAccount(app, new UserLookup(lookupId, "alice") { Channels = channel },
                new IdmUser("alice") { OnboardingCompletedOn = DateTimeOffset.Now.AddDays(-3), Channels = channel });
            IoCRegistry.Register<IBrowser>(() => new SignInTests.FollowingBrowser("alice@example.com"));
            AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = false, SupportedLocales = new List<string> { "en-US" } });
            await AppHost.Until(() => app.Navigations.Any(), 30);

            // The activity the app is shown in, through which the user grants what the pairing asks.
            var activity = new Activity();
            Xamarin.Essentials.Platform.Init(activity, null);
            var devices = AppHost.Open<DeviceViewModel>();
            await AppHost.Until(() => devices.IsReady);
            var meter = Assert.Single(devices.AvailableCategories);
            Assert.Equal(AppResources.AccuChekGuideName, meter.DisplayName);
            var alerts = new List<string>();
            app.AnswerAlert = e => { alerts.Add(e.Message); return e.Buttons.Single(b => b.ButtonType == AlertButtonType.Cancel); };
            for (var pairing = 1; pairing <= 2; pairing++)
            {
                meter.ClickAction();
                await AppHost.Until(() => app.Navigations.Count(n => n.To == nameof(ConnectBGDeviceViewModel)) == pairing);
                var connect = AppHost.Open<ConnectBGDeviceViewModel>();
                // The user has answered the permission request that the connect page made.
                await AppHost.Until(() => activity.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) == Permission.Granted);
                foreach (var step in new[] { ConnectBGTutorialState.OK, ConnectBGTutorialState.Setting, ConnectBGTutorialState.Pair, ConnectBGTutorialState.Intial })
                {
                    await AppHost.Tap(connect.CommandNext);
                    Assert.Equal(step, connect.TutorialState);
                }

                Assert.Equal(pairing, alerts.Count);
                Assert.Equal(AppResources.BluetoothPairingFailedUnknown, alerts.Last());
                // The connect page closes.
                connect.OnPageDisappearing();
            }

            Assert.Empty(AppHost.Locate<IDeviceManager>().ConnectedDevices);
            Assert.Null((await AppHost.Locate<IIdmUserProfileService>().GetUserLookup(false)).CaldaraUserProvision);
        }
    }
}
