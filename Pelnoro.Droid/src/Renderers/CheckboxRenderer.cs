/*
 * Shows a Xamarin.Forms CheckBox on Android as a native checkbox whose button image stacks a
 * ripple background under a checkmark, with the background tinted to the element's Color.
 * OnElementChanged builds the native control and makes this renderer its checked-change listener.
 * User toggles go up to the element through SetValueFromRenderer, and element changes to IsChecked
 * or Color come down through OnElementPropertyChanged. Dispose detaches the listener once and
 * marks the renderer so later property changes are ignored.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Pelnoro.Droid.Renderers
{
    public class CheckboxRenderer : ViewRenderer<CheckBox, Android.Widget.CheckBox>,
        Android.Widget.CompoundButton.IOnCheckedChangeListener
    {
        private Android.Widget.CheckBox checkBox;
        private Drawable background;
        private bool _disposed;

        public CheckboxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CheckBox> e)
        {
            base.OnElementChanged(e);

            checkBox = new Android.Widget.CheckBox(Context);

            background = Context.GetDrawable(Resource.Drawable.Background_checkbox_ripple);
            var checkMark = Context.GetDrawable(Resource.Drawable.Checkmark);
            // The background is the first layer so the checkmark draws above it; only the
            // background drawable is tinted below, so the checkmark keeps its own colours.
            checkBox.SetButtonDrawable(new LayerDrawable(new[] { background, checkMark}));
            checkBox.Tag = this;

            SetNativeControl(checkBox);
            // SrcIn keeps the background's shape and alpha but replaces its colour with
            // Element.Color, which is readable here because base.OnElementChanged has already set
            // Element.
            background.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Element.Color.ToAndroid(), BlendModeCompat.SrcIn));

            checkBox.Checked = Element.IsChecked;
            // The listener is attached only after Checked is set, so copying the initial value
            // from the element does not call back into the element.
            checkBox.SetOnCheckedChangeListener(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // The flag is set before any teardown so a second Dispose call returns at once, and
            // OnElementPropertyChanged stops touching the native control.
            _disposed = true;
            if (disposing)
            {
                checkBox.SetOnCheckedChangeListener(null);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes the native state back to IsChecked; the resulting property change sets Checked to
        /// the value it already has.
        /// </summary>
        void Android.Widget.CompoundButton.IOnCheckedChangeListener.OnCheckedChanged(Android.Widget.CompoundButton buttonView, bool isChecked)
        {
            ((IElementController)Element).SetValueFromRenderer(CheckBox.IsCheckedProperty, isChecked);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (_disposed || Element == null)
                return;

            if (Element != null && e.PropertyName == nameof(Element.Color))
                background.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Element.Color.ToAndroid(), BlendModeCompat.SrcIn));
            else if (e.PropertyName == nameof(Element.IsChecked))
                checkBox.Checked = Element.IsChecked;
        }
    }
}
