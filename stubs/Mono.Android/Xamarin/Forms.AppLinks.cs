// Stand-in for the rest of Xamarin.Forms.Platform.Android's activity: an app link (a VIEW intent
// with a URL) that starts or reaches the activity goes to the Forms application, as on Android.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity
    {
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action != Intent.ActionView || string.IsNullOrWhiteSpace(intent.DataString))
                return;
            Xamarin.Forms.Application.Current?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }
    }
}
