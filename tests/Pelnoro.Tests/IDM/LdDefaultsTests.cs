/*
 * Starts an in-process server with the shipped flags file and checks the outage defaults that the
 * launch-darkly service fetches from it: the region list, the single regional entry and a null
 * result for a path the server lacks. A second test checks that with no region configured, setting
 * a user throws and building the configuration still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Factories;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// xUnit does not run tests in the same named collection in parallel, so the tests that share
    /// this collection never run at the same time.
    /// </summary>
    [Collection("LdClient")]
    public class LdDefaultsTests
    {
        [Fact]
        public async Task TheFlagDefaultsForAnOutageComeFromTheServerWithEachRegionsValues()
        {
            // Port 0 lets the system pick a free port, and `server.Urls.Single()` reads back the
            // address that was bound.
            var server = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0", "--flags", IdmServices.ShippedFile("stubs/Servers/flags.json") });
            await server.StartAsync();
            try
            {
                // The flags are rewritten so that the fixed local address in them points at the
                // server that was actually started.
                using var services = new IdmServices(flags => flags.Replace("http://127.0.0.1:5080", server.Urls.Single()));
                IoCRegistry.Register<IHttpClientFactory, HttpClientFactory>();
                // The connectivity fake answers true for `IsConnected` and null for every other
                // member.
                IoCRegistry.Register<IConnectivity>(() => Device.Make<IConnectivity>((name, a) => name == "get_IsConnected" ? true : null));

                var defaults = await services.Get<ILaunchDarklyService>().GetLaunchDarklyOutageValue<LdMobileDefaultValues>(server.Urls.Single(), "key");

                Assert.Contains("US", defaults.RegionList);
                var us = defaults.RegionalValues.Single();
                // The expected address is the one written in the shipped file, and `TrimEnd` means
                // a trailing slash does not matter.
                Assert.Equal("http://127.0.0.1:5080", us.AppConfigurationServiceOptions.BaseUrl.Url.TrimEnd('/'));
                Assert.Null(await services.Get<ILaunchDarklyService>().GetLaunchDarklyOutageValue<LdMobileDefaultValues>(server.Urls.Single() + "/absent", "key"));
            }
            finally
            {
                await server.StopAsync();
                await server.DisposeAsync();
            }
        }

        [Fact]
        public async Task AUserSetBeforeAnyRegionIsRefusedAndTheNextStartStillBuildsTheConfiguration()
        {
            using var services = new IdmServices();
            var config = services.Get<IConfigBuilder>();
            Assert.False(config.IsRegionConfigured());

            // `ThrowsAsync` requires exactly `Exception`, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => config.SetUser("support-1", new List<KeyValuePair<string, string>>()));
            // The next start builds from the stored preferences again.
            config.Build();
        }
    }
}
