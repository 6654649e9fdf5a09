using System;
using Xamarin.Forms;

namespace Pelnoro.Components.PageControls
{
    /// <summary>
    /// The root layout of the page templates: holds the page's content and shows a toast and a
    /// busy spinner over it.
    /// </summary>
    public class PageLayout : AbsoluteLayout
    {
        ActivityIndicator _spinner;

        /// <summary>
        /// Shows the message in a toast at the bottom of the page for duration milliseconds.
        /// </summary>
        public void Toast(string message, int duration)
        {
            var toast = new ToastView { Message = message, AutomationId = "Toast" };
            SetLayoutFlags(toast, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            SetLayoutBounds(toast, new Rectangle(0.5, 0.9, 0.9, AutoSize));
            Children.Add(toast);
            Device.StartTimer(TimeSpan.FromMilliseconds(duration), () =>
            {
                Children.Remove(toast);
                return false;
            });
        }

        public void ShowSpinner()
        {
            if (_spinner == null)
            {
                _spinner = new ActivityIndicator { IsRunning = true, AutomationId = "PageSpinner" };
                SetLayoutFlags(_spinner, AbsoluteLayoutFlags.PositionProportional);
                SetLayoutBounds(_spinner, new Rectangle(0.5, 0.5, AutoSize, AutoSize));
                Children.Add(_spinner);
            }
        }

        public void HideSpinner()
        {
            if (_spinner != null)
            {
                Children.Remove(_spinner);
                _spinner = null;
            }
        }
    }
}
