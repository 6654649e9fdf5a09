/*
 * Restyles the native Android text field behind a Xamarin.Forms Entry whenever the renderer gets a
 * new element: on Android 10 and later it sets a cursor drawable by resource id, and it tints the
 * field's background with one RGB color (191, 184, 179).
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Pelnoro.Droid.Renderers
{
    public class BDEntryRenderer : EntryRenderer
    {
        public BDEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Both guards stop the styling when there is no native field yet or the element is
            // being detached.
            if (Control == null)
            {
                return;
            }

            if (e.NewElement == null)
            {
                return;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                Control.SetTextCursorDrawable(2131165333);
            }

            // Lollipop and later use a tint list; older versions tint the existing background
            // drawable with the same color through an SrcAtop color filter.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Control.BackgroundTintList = global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(191, 184, 179));
            }
            else
            {
                Control.Background.SetColorFilter(new global::Android.Graphics.Color(191, 184, 179), global::Android.Graphics.PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
