/*
 * Keeps values for the shared secure storage base in a private shared preferences file of the app.
 * Each read or write opens the store again. Writes use Commit, so they are on disk when the
 * returned task completes.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using LANBEREX.Common.Mobile.Services.SystemService;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Keeps secure values in the app's private preferences file named by the secure storage alias
    /// (PACKAGE.xamarinessentials), which only the app can read.
    /// </summary>
    public class SecureStorageDroid : SecureStorageServiceBase
    {
        private static ISharedPreferences Store =>
            Application.Context.GetSharedPreferences($"{Application.Context.PackageName}.xamarinessentials", FileCreationMode.Private);

        protected override Task<string> PlatformGetAsync(string key)
        {
            // A key that was never set reads as null.
            return Task.FromResult(Store.GetString(key, null));
        }

        protected override Task PlatformSetAsync(string key, string value, bool isAuthRequired = false)
        {
            // Commit writes synchronously, unlike Apply, so a value saved here survives the
            // process ending right after.
            Store.Edit().PutString(key, value).Commit();
            return Task.CompletedTask;
        }

        protected override bool PlatformRemove(string key)
        {
            var store = Store;
            // Whether the key existed is read before the removal, so the result tells the caller
            // whether anything was removed.
            var existed = store.Contains(key);
            store.Edit().Remove(key).Commit();
            return existed;
        }

        protected override void PlatformRemoveAll()
        {
            Store.Edit().Clear().Commit();
        }
    }
}
