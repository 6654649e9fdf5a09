/*
 * Slides the stack vertically between its resting position, TranslationY 0, and an offset of
 * ExpandMargin units, with each move lasting 500 ms and using cubic easing.
 */
using LANBEREX.Common.Mobile.Core;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExpandableTray : StackLayout
    {
        public static readonly BindableProperty ExpandMarginProperty =
            BindableProperty.Create(nameof(ExpandMargin), typeof(int), typeof(ExpandableTray), 0, BindingMode.TwoWay);

        public int ExpandMargin
        {
            get { return (int)GetValue(ExpandMarginProperty); }
            set { SetValue(ExpandMarginProperty, value); }
        }

        public void Expand()
        {
            // The handler given to ContinueWithExceptionHandler logs the error and sets
            // TranslationY to the target directly, so the tray still ends where Expand meant it to
            // be.
            this.TranslateTo(0, ExpandMargin, 500, Easing.CubicIn).ContinueWithExceptionHandler(e =>
            {
                Logger.Warn("Error during ExpandableTray Expand", e);
                TranslationY = ExpandMargin;
            });
        }

        public void Collapse()
        {
            this.TranslateTo(0, 0, 500, Easing.CubicOut).ContinueWithExceptionHandler(e =>
            {
                Logger.Warn("Error during ExpandableTray Collapse", e);
                TranslationY = 0;
            });
        }
    }
}
