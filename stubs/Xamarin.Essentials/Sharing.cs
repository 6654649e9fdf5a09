// Stand-in for Xamarin.Essentials' Share and Email on the Android stand-in: each starts the
// Android intent that Essentials starts, which the Android stand-in hands to another app.
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            var intent = new Intent("android.intent.action.SEND")
                .PutExtra("android.intent.extra.TITLE", request.Title)
                .PutExtra("android.intent.extra.STREAM", request.File?.FullPath);
            Android.App.Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var intent = new Intent("android.intent.action.SENDTO", Android.Net.Uri.Parse("mailto:"))
                .PutExtra("android.intent.extra.SUBJECT", message.Subject)
                .PutExtra("android.intent.extra.TEXT", message.Body);
            Android.App.Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
