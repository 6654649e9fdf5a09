/*
 * Renders a Xamarin.Forms Button as a native Android button whose background drawable is resolved
 * through the current theme. For the BDNativeButton subclass, it also keeps the native gravity
 * matched to HorizontalTextAlignment. OnElementChanged applies the background and alignment for
 * each new element, and OnElementPropertyChanged reapplies the alignment whenever that property
 * changes. When the system font scale is above 1.3 and the button sets AutoAdjustFont, the text is
 * auto-sized uniformly on Android 9 and later, or set to a size taken from the app resources on
 * older versions.
 */
using System;
using System.ComponentModel;
using Android.Content;
using LANBEREX.Common.Mobile.Core;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XButtonRenderer = Xamarin.Forms.Platform.Android.ButtonRenderer;
using Button = Xamarin.Forms.Button;
using AndroidDrawable = Android.Graphics.Drawables.Drawable;
using AndroidTextAlignment = Android.Views.TextAlignment;
using Android.Util;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;

namespace Pelnoro.Droid.Renderers
{
    public class BDNativeButtonRenderer : XButtonRenderer
    {
        /// <summary>
        /// Kept from the constructor so the theme lookup and ContextCompat call in OnElementChanged
        /// use the context the renderer was created with.
        /// </summary>
        Context _context;

        public BDNativeButtonRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                TypedValue typedValue = new TypedValue();
                // Passing true resolves references, so typedValue.ResourceId holds the final
                // drawable id that ContextCompat loads next.
                _context.Theme.ResolveAttribute(2130904104, typedValue, true);

                AndroidDrawable drawable = ContextCompat.GetDrawable(_context, typedValue.ResourceId);
                Control.SetBackground(drawable);

                // A plain Button yields null here; SetTextAlignment returns early and the font
                // check fails, so only BDNativeButton gets alignment and font handling.
                var button = e.NewElement as BDNativeButton;
                SetTextAlignment(button);

                // font autoscale fix for emulator and device
                if(Resources.System.Configuration.FontScale > 1.3 && button != null && button.AutoAdjustFont)
                {
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
                    {
                        TextViewCompat.SetAutoSizeTextTypeWithDefaults(Control, TextViewCompat.AutoSizeTextTypeUniform);
                    }
                    else
                    {
                            // The size is read from the CustomAndroidFontSize entry of the
                            // application's resources and converted to a float, so that key must
                            // be present there.
                            Control.TextSize = Convert.ToSingle(Xamarin.Forms.Application.Current.Resources["CustomAndroidFontSize"]);
                    }
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == BDNativeButton.HorizontalTextAlignmentProperty.PropertyName)
            {
                var button = Element as BDNativeButton;
                SetTextAlignment(button);
            }
        }

        /// <summary>
        /// Maps Forms alignment to Android gravity: Center centers on both axes, while Start and
        /// End align horizontally and keep the text vertically centered.
        /// </summary>
        protected void SetTextAlignment(BDNativeButton formsButton)
        {
            if (Control == null || formsButton == null)
                return;

            switch(formsButton.HorizontalTextAlignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    Control.Gravity = Android.Views.GravityFlags.Center;
                    break;
                case Xamarin.Forms.TextAlignment.Start: //left
                    Control.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
                    break;
                case Xamarin.Forms.TextAlignment.End: //right
                    Control.Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
                    break;
                default:
                    break; //don't need to do anything
            }
        }
    }
}
