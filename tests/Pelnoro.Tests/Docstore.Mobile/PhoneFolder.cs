using System;
using System.IO;
using System.Runtime.CompilerServices;
using Couchbase.Lite;

namespace Pelnoro.Tests.Docstore.Mobile
{
    /// <summary>
    /// The test run's phone: its app folder (preferences and files, the local stores among them, as
    /// Couchbase's Android support places them) is a folder of this run alone, so another run on
    /// the machine never opens or deletes this run's stores.
    /// </summary>
    static class PhoneFolder
    {
        [ModuleInitializer]
        internal static void Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pelnoro-tests-" + Guid.NewGuid().ToString("N"));
            Android.Content.Context.DataDirectory = folder;
            DatabaseConfiguration.DefaultDirectory = Path.Combine(folder, "files");
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                    // Absent, or a background write of the app is still ending: the temp folder stays.
                }
            };
        }
    }
}
