/*
 * Renders ExtendedEditor with the standard editor renderer but clears the native view's
 * background, which removes the default Android underline and fill.
 */
using Android.Content;
using Pelnoro.Components;
using Pelnoro.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEditor), typeof(ExtendedEditorRenderer))]
namespace Pelnoro.Droid.Renderers
{
    class ExtendedEditorRenderer : EditorRenderer
    {
        public ExtendedEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Alpha 0 in Argb(0, 0, 0, 0) makes the colour fully transparent, so the RGB parts
                // do not matter.
                Control.SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
            }
        }
    }
}
