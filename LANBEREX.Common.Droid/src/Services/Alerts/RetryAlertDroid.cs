using System.Threading.Tasks;
using Android.App;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using Xamarin.Essentials;

namespace LANBEREX.Common.Droid.Services.Alerts
{
    /// <summary>
    /// The retry alert as an Android dialog on the current activity: it answers with the text of the
    /// button pressed, or null when it is closed without one.
    /// </summary>
    public class RetryAlertDroid : IRetryAlert
    {
        private AlertDialog _alert;
        private TaskCompletionSource<string> _answer;

        public Task<string> Display(string title, string message, string retryButtonText, string okCancelButtonText, int retryCount)
        {
            var answer = new TaskCompletionSource<string>();
            _answer = answer;
            _alert = new AlertDialog.Builder(Platform.CurrentActivity)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetPositiveButton(retryButtonText, (s, e) => answer.TrySetResult(retryButtonText))
                .SetNegativeButton(okCancelButtonText, (s, e) => answer.TrySetResult(okCancelButtonText))
                .Show();
            return answer.Task;
        }

        public void CloseAlert()
        {
            _alert?.Dismiss();
            _alert = null;
            _answer?.TrySetResult(null);
        }
    }
}
