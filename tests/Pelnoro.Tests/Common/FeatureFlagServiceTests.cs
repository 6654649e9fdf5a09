/*
 * Reads feature flags through the LaunchDarkly client from a local flags file whose path is set on
 * LdClient for each test. Identify must run before any read. The tests check flag values and a
 * FlagChanged event after the file is rewritten, along with how defaults apply: a registered
 * default for a missing flag, an explicit default argument, and an offline client when the file is
 * absent.
 */
using System;
using System.IO;
using System.Threading;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LaunchDarkly.Sdk.Client;
using Xunit;

namespace Pelnoro.Tests.Common
{
    /// <summary>
    /// LdClient.FlagsFile is static, so tests sharing it are kept in one collection and run one at
    /// a time.
    /// </summary>
    [Collection("LdClient")]
    public class FeatureFlagServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own file name.
        /// </summary>
        readonly string flagsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        readonly FeatureFlagService service = new FeatureFlagService();

        public FeatureFlagServiceTests()
        {
            // Set before any Identify call, so the client is created against this file.
            LdClient.FlagsFile = flagsFile;
        }

        public void Dispose()
        {
            // Instance is null if the test never called Identify.
            service.Instance?.Dispose();
            File.Delete(flagsFile);
        }

        [Fact]
        public void FlagValuesComeFromTheFlagsFileAndAChangeIsRaised()
        {
            File.WriteAllText(flagsFile, "{\"chat-enabled\": false, \"sync-gateway-options\": {\"url\": \"file:///tmp/sync\"}}");
            // Identify creates the client, which loads the flags from the file.
            service.Identify(null, "key", "US");

            // The file's false wins over the default of true.
            Assert.False(service.GetBool("chat-enabled", true));
            Assert.Equal("file:///tmp/sync", service.GetJson<SyncOptions>("sync-gateway-options").Url);

            string changed = null;
            using var seen = new ManualResetEventSlim();
            service.FlagChanged += (s, e) => { changed = e.Key; seen.Set(); };
            File.WriteAllText(flagsFile, "{\"chat-enabled\": true, \"sync-gateway-options\": {\"url\": \"file:///tmp/sync\"}}");
            // Moves the write time five seconds past the first write, so the rewrite has a
            // different timestamp.
            File.SetLastWriteTimeUtc(flagsFile, DateTime.UtcNow.AddSeconds(5));

            Assert.True(service.GetBool("chat-enabled"));
            // The event can arrive on another thread, so the test waits up to five seconds for it.
            Assert.True(seen.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal("chat-enabled", changed);
        }

        [Fact]
        public void AMissingFlagGivesTheRegisteredDefaultAndWithoutAFileTheClientIsNotInitialized()
        {
            File.WriteAllText(flagsFile, "{}");
            service.Identify(null, "key", "US");
            // The file has no such flag, so a read without a default argument returns "GB".
            service.SetDefaultValue("appconfiguration-region", "GB");
            Assert.Equal("GB", service.GetString("appconfiguration-region"));
            // An explicit default argument takes precedence over the registered one.
            Assert.Equal("US", service.GetString("appconfiguration-region", "US"));
            // An int flag with neither a value nor a registered default reads as 0.
            Assert.Equal(0, service.GetInt("not-registered"));

            service.Instance.Dispose();
            // Points the static path at a file that does not exist, before the second service is
            // created.
            LdClient.FlagsFile = flagsFile + ".absent";
            var offline = new FeatureFlagService();
            offline.Identify(null, "key", "US");
            // With no flags file the client does not initialize, but reads still answer from
            // registered defaults.
            Assert.False(offline.Instance.Initialized);
            offline.SetDefaultValue("chat-enabled", true);
            Assert.True(offline.GetBool("chat-enabled"));
            offline.Instance.Dispose();
        }

        class SyncOptions
        {
            public string Url { get; set; }
        }
    }
}
