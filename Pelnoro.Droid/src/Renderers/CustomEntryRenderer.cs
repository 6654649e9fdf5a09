/*
 * Makes the native Android text field behind every CustomEntry transparent, so only the
 * surrounding Forms layout shows behind it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Color = Xamarin.Forms.Color;
using Type = System.Type;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Pelnoro.Components;
using Pelnoro.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Pelnoro.Droid.Renderers
{
    class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is null until the base call has created the native view, so the
            // null-conditional call comes after it.
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
