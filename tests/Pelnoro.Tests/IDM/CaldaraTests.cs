using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so the shared registrations and flags
    /// do not interleave.
    /// </summary>
    [Collection("LdClient")]
    public class CaldaraTests
    {
        [Fact]
        public async Task AMeterAccountTheLicenceServerRefusesEndsInLicenseValidationAndNoSession()
        {
            var server = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            try
            {
                // The flags point at port 5080; they are rewritten to this server's own port.
                using var services = new IdmServices(flags => flags.Replace("http://127.0.0.1:5080", server.Urls.Single()));
                var sessions = 0;
                // Counts native InitSession calls; zero shows the licence refusal comes before any
                // native session.
                IoCRegistry.Register<ICaldaraNativeService>(() => Device.Make<ICaldaraNativeService>((name, a) => name == "InitSession" ? ++sessions : null));
                IoCRegistry.Register<IDeviceManager>(() => Device.Make<IDeviceManager>((name, a) => null));
                IoCRegistry.Register<ICaldaraService, CaldaraService>();
                IoCRegistry.Register<CaldaraDeviceService>();

                var error = await Assert.ThrowsAsync<CaldaraException>(() => services.Get<CaldaraDeviceService>().InitSession());

                Assert.Equal(CaldaraException.ErrorType.LicenseValidation, error.Error);
                Assert.Equal(0, sessions);
                // A refused licence leaves no provision in the user lookup.
                Assert.Null((await services.Get<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>().GetUserLookup(false)).CaldaraUserProvision);
            }
            finally
            {
                await server.StopAsync();
                await server.DisposeAsync();
            }
        }
    }
}
