/*
 * Adapts the native picker text view for ExtendedPicker: one line with an ellipsis, no background,
 * alignment taken from TextAlign, and no focus. All of these settings are applied once, right
 * after the base renderer has created Control in OnElementChanged.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Pelnoro.Components;
using Pelnoro.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TextAlignment = Android.Views.TextAlignment;

[assembly: ExportRenderer(typeof(ExtendedPicker), typeof(ExtendedPickerRenderer))]
namespace Pelnoro.Droid.Renderers
{
    class ExtendedPickerRenderer : PickerRenderer
    {
        public ExtendedPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Ellipsize = TextUtils.TruncateAt.End;
                Control.SetSingleLine(true);
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);


                // The cast assumes the new element is an ExtendedPicker. Center and End map to the
                // matching gravity, and any other value, including Start and Fill, falls back to
                // Start.
                switch ((e.NewElement as ExtendedPicker).TextAlign)
                {
                    case LayoutAlignment.Center:
                        Control.Gravity = GravityFlags.Center;
                        break;

                    case LayoutAlignment.End:
                        Control.Gravity = GravityFlags.End;
                        break;

                    default:
                        Control.Gravity = GravityFlags.Start;
                        break;
                }

                // Turning off both kinds of focus keeps the text view from gaining focus when it
                // is tapped.
                Control.Focusable = false;
                Control.FocusableInTouchMode = false;
            }
        }
    }
}
