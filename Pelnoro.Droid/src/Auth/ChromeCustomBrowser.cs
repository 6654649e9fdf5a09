using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using Xamarin.Essentials;

namespace Pelnoro.Droid.Auth
{
    /// <summary>
    /// Sign-in in a Chrome custom tab: it opens the authority's page and completes with the URL that
    /// the authority redirects to, which comes back to the app through ChromeCustomBrowserActivity.
    /// </summary>
    public class ChromeCustomBrowser : IBrowser
    {
        private static TaskCompletionSource<BrowserResult> _pending;

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var pending = new TaskCompletionSource<BrowserResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            // A sign-in still open is given up: only one tab answers.
            Interlocked.Exchange(ref _pending, pending)?.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
            cancellationToken.Register(() => pending.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel }));

            new CustomTabsIntent.Builder().Build().LaunchUrl(Platform.CurrentActivity, Android.Net.Uri.Parse(options.StartUrl));
            return pending.Task;
        }

        /// <summary>
        /// The URL the authority redirected to, handed on by the callback activity.
        /// </summary>
        internal static void OnCallback(string url)
        {
            Interlocked.Exchange(ref _pending, null)?.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = url });
        }
    }

    /// <summary>
    /// Takes the sign-in callback (bdralrenorauth://callback) and closes.
    /// </summary>
    [Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "bdralrenorauth", DataHost = "callback")]
    public class ChromeCustomBrowserActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ChromeCustomBrowser.OnCallback(Intent.DataString);
            Finish();
        }
    }
}
