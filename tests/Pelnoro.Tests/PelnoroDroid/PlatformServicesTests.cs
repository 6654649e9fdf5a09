/*
 * Exercises the Android platform services: preferences, secure storage, internal file storage and
 * the notifier. The static constructor points Context.DataDirectory at a fresh temp folder for
 * each run, so files from earlier runs can't answer the reads. Most tests write through one
 * instance and read back through a new one, which shows the values live in storage and not in the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using LANBEREX.Common.Droid.Services.Alerts;
using LANBEREX.Common.Droid.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Services.SystemService;
using Xunit;

namespace Pelnoro.Tests.PelnoroDroid
{
    /// <summary>The Android platform services of LANBEREX.Common.Droid, on the Android stand-in, with the app's data in a folder of their own.</summary>
    [Collection("Pelnoro.Droid")]
    public class PlatformServicesTests
    {
        static PlatformServicesTests()
        {
            // The GUID makes the folder unique to this run.
            Context.DataDirectory = Path.Combine(Path.GetTempPath(), "pelnoro-droid-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void PreferencesKeepEachTypeInTheAppsPreferencesFile()
        {
            var when = new DateTimeOffset(2024, 3, 5, 14, 7, 9, TimeSpan.FromHours(1));
            var prefs = new LocalPreferences();
            prefs.Set("flag", true);
            prefs.Set("name", "Ada");
            prefs.Set("count", 3);
            // 5,000,000,000 exceeds the int range, so it must be kept as a long.
            prefs.Set("ticks", 5_000_000_000L);
            // 0.1 + 0.2 is not exactly 0.3, so reading it back equal shows the double was kept
            // without rounding.
            prefs.Set("ratio", 0.1 + 0.2);
            prefs.Set("scale", 1.5f);
            prefs.Set("seen", when);
            prefs.Set("gone", "x");
            prefs.Remove("gone");

            // A new instance has only the preferences file to read from.
            ILocalPreferences again = new LocalPreferences();
            Assert.True(again.Get("flag", false));
            Assert.Equal("Ada", again.Get("name", "none"));
            Assert.Equal(3, again.Get("count", 0));
            Assert.Equal(5_000_000_000L, again.Get("ticks", 0L));
            Assert.Equal(0.1 + 0.2, again.Get("ratio", 0.0));
            Assert.Equal(1.5f, again.Get("scale", 0f));
            Assert.Equal(when, again.Get("seen", (DateTimeOffset?)null));
            Assert.Equal("none", again.Get("gone", "none"));
            // A key never set gives back the default, here null.
            Assert.Null(again.Get("never", (DateTimeOffset?)null));
            // The values go to the package's default file, named after the package with
            // "_preferences.xml", in shared_prefs.
            Assert.Contains("Ada", File.ReadAllText(Path.Combine(Context.DataDirectory, "shared_prefs", Application.Context.PackageName + "_preferences.xml")));
        }

        [Fact]
        public async Task SecureStorageKeepsValuesUntilRemoved()
        {
            ISecureStorageService storage = new SecureStorageDroid();
            await storage.SetAsync("token", "abc");
            // The value stored with SetAsyncWithAuth is the one RemoveAll is later shown to clear.
            await storage.SetAsyncWithAuth("key", "k1");

            Assert.Equal("abc", await new SecureStorageDroid().GetAsync("token"));
            Assert.True(storage.Remove("token"));
            // Remove reports true only while the key exists.
            Assert.False(storage.Remove("token"));
            Assert.Null(await storage.GetAsync("token"));
            storage.RemoveAll();
            Assert.Null(await storage.GetAsync("key"));
        }

        [Fact]
        public async Task FilesAreWrittenAppendedReadAndDeletedInTheFilesFolder()
        {
            IInternalStorageService files = new InternalStorageService();
            await files.WriteASCIIAsync("reminders.json", "[1");
            // APPEND adds to the existing content instead of replacing it.
            await files.WriteASCIIAsync("reminders.json", ",2]", FileWriteMode.APPEND);

            Assert.Equal("[1,2]", await new InternalStorageService().ReadASCIIAsync("reminders.json"));
            // The path is built from FilesDir, the folder and the name even though a.png was never
            // written.
            Assert.Equal(Path.Combine(Application.Context.FilesDir.AbsolutePath, "images", "a.png"), files.GetResourceFilePath("a.png", "images"));
            // A file that doesn't exist reads as null.
            Assert.Null(await files.ReadASCIIAsync("never.json"));
            Assert.True(await files.Delete("reminders.json"));
            // Delete reports false once the file is gone.
            Assert.False(await files.Delete("reminders.json"));
        }

        [Fact]
        public void ANotificationDueNowIsPostedInItsChannelAndACancelTakesItAway()
        {
            var context = Application.Context;
            // The category's Importance is overridden to Low, and the channel is expected to be
            // created with that value.
            var notifier = new RalrenorNotifierDroid(context, new List<NotificationCategory>
            {
                new NotificationCategory("persistent", "Sync status", NotificationImportance.Default) { Importance = NotificationImportance.Low }
            });
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            var args = new NotificationEventArgs { Id = 4711, Title = "Sync", Message = "Syncing", Category = NotificationEventArgs.CategoryPersistant };

            // The notification is due now, so it should be posted at once in the "persistent"
            // channel.
            notifier.Notify(args, null);

            Assert.Equal(NotificationImportance.Low, manager.GetNotificationChannel("persistent").Importance);
            var posted = manager.GetActiveNotifications().Single(n => n.Id == 4711).Notification;
            Assert.Equal("persistent", posted.ChannelId);
            // The args travel as JSON in the notification's extras under that key.
            Assert.Equal("Syncing", NotificationEventArgs.FromJson(posted.Extras.GetString("IntentExtraNotificationArgs")).Message);

            // Sending the same Id with the Cancel action removes the posted notification.
            notifier.Notify(new NotificationEventArgs { Id = 4711, Action = NotificationEventAction.Cancel }, null);
            Assert.DoesNotContain(manager.GetActiveNotifications(), n => n.Id == 4711);
        }
    }
}
