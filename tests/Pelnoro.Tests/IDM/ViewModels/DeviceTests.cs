using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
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
        /// Accu-Chek meter on the devices page; its pairing goes through the connect page's steps to
        /// the Caldara licence, which the licence server refuses: pairing fails before the maker's
        /// SDK (here a fake of the app's bridge to it) is asked to pair.
        /// </summary>
        [Fact]
        public async Task TheDevicesPageOffersTheMeterWhosePairingEndsAtTheRefusedLicence()
        {
            await using var app = await AppHost.Start(new Dictionary<string, object> { ["bg-log-enabled"] = false });
            var bridge = Fake<ICaldaraNativeService>.Create(out var native);
            bridge.Handlers["UpdateBLEStatus"] = a => ThirdPartyDeviceAppStatusUI.BluetoothON;
            IoCRegistry.Register(() => native);
            await AppHost.RegionChosen();
            // Alice's account on the sync server, in her user lookup's channel as the server keeps it.
            var lookupId = Authority.UserLookupId("alice@example.com");
            var channel = new List<string> { lookupId };
            await SignInTests.ServerAccount(app, new UserLookup(lookupId, "alice") { Channels = channel },
                new IdmUser("alice") { OnboardingCompletedOn = DateTimeOffset.Now.AddDays(-3), Channels = channel });
            IoCRegistry.Register<IBrowser>(() => new SignInTests.FollowingBrowser("alice@example.com"));
            AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = false, SupportedLocales = new List<string> { "en-US" } });
            await AppHost.Until(() => app.Navigations.Any(), 30);

            var devices = AppHost.Open<DeviceViewModel>();
            await AppHost.Until(() => devices.IsReady);
            var meter = Assert.Single(devices.AvailableCategories);
            Assert.Equal(AppResources.AccuChekGuideName, meter.DisplayName);
            meter.ClickAction();
            await AppHost.Until(() => app.Navigations.Last().To == nameof(ConnectBGDeviceViewModel));

            string alert = null;
            app.AnswerAlert = e => { alert = e.Message; return e.Buttons.Single(b => b.ButtonType == AlertButtonType.Cancel); };
            var pairing = AppHost.Open<ConnectBGDeviceViewModel>();
            foreach (var step in new[] { ConnectBGTutorialState.OK, ConnectBGTutorialState.Setting, ConnectBGTutorialState.Pair, ConnectBGTutorialState.Intial })
            {
                await AppHost.Tap(pairing.CommandNext);
                Assert.Equal(step, pairing.TutorialState);
            }

            Assert.Equal(AppResources.BluetoothPairingFailedUnknown, alert);
            Assert.Empty(bridge.CallsTo("InitSession"));
            Assert.Empty(bridge.CallsTo("Connect"));
            Assert.Empty(AppHost.Locate<IDeviceManager>().ConnectedDevices);
        }
    }
}
