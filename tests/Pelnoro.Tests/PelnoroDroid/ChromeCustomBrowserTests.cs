/*
 * Checks that ChromeCustomBrowser opens the sign-in start URL in another app and completes with
 * the callback URL that app sends back. A handler on Context.ExternalActivityStarted plays that
 * app, and the finally block detaches it so later tests don't see it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using IdentityModel.OidcClient.Browser;
using Pelnoro.Droid.Auth;
using Xunit;

namespace Pelnoro.Tests.PelnoroDroid
{
    [Collection("Pelnoro.Droid")]
    public class ChromeCustomBrowserTests
    {
        [Fact]
        public async Task SignInOpensTheAuthorityPageAndAnswersWithTheCallbackUrl()
        {
            const string start = "http://127.0.0.1:5080/authorize?client_id=app&login_hint=ada";
            const string callback = "bdralrenorauth://callback?code=c1&state=s1";
            // The browser (another app) sends the user back to the app's callback.
            Action<Intent> browser = intent =>
            {
                // Only the intent for the start URL answers; any other activity start is ignored.
                if (intent.DataString == start)
                    Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(callback)));
            };
            Context.ExternalActivityStarted += browser;
            try
            {
                // Xamarin.Essentials needs an activity, so a new one is used when none is current.
                Xamarin.Essentials.Platform.Init(Xamarin.Essentials.Platform.CurrentActivity ?? new Activity(), null);
                // WaitAsync makes the test fail after 10 seconds instead of hanging if the
                // callback never arrives.
                var result = await new ChromeCustomBrowser()
                    .InvokeAsync(new BrowserOptions(start, "bdralrenorauth://callback"))
                    .WaitAsync(TimeSpan.FromSeconds(10));

                Assert.Equal(BrowserResultType.Success, result.ResultType);
                // Response carries the whole callback URL, code and state included.
                Assert.Equal(callback, result.Response);
            }
            finally
            {
                Context.ExternalActivityStarted -= browser;
            }
        }
    }
}
