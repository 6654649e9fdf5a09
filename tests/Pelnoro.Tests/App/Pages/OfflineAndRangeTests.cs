using System.Threading.Tasks;
using Android.Content;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Pages;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;
using ConnectivityManager = Android.Net.ConnectivityManager;

namespace Pelnoro.Tests.App.Pages
{
    [Collection("View models")]
    public class OfflineAndRangeTests
    {
        [Fact]
        public async Task WithTheNetworkOffThePageShowsTheNoConnectionBanner()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<DashboardHomeViewModel>(null));
            await AppStart.Until(() => start.CurrentPage is DashboardHome);
            var network = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            try
            {
                network.WifiConnected = false;
                await AppStart.Until(() => start.Find<Label>("NoInternetMessage") is Label message && AppStart.Shown(message));
                Assert.Equal("No connection", await AppStart.OnMainLoop(() => start.Find<Label>("NoInternetMessage").Text));
            }
            finally
            {
                network.WifiConnected = true;
            }
        }
    }
}
