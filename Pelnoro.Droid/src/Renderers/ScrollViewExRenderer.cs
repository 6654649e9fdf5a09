/*
 * Extends the scroll view renderer for ExtendedScrollView in two ways. Whenever the element raises
 * PropertyChanged, the horizontal scroll bar of the first native child is turned off. While the
 * element is InputTransparent, the view stops intercepting touch events.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Pelnoro.Components;
using Pelnoro.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(ExtendedScrollView), typeof(ScrollViewExRenderer))]

namespace Pelnoro.Droid.Renderers
{
    public class ScrollViewExRenderer : ScrollViewRenderer
    {
        public ScrollViewExRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Subscription happens only when an element is first attached; any later element
            // change returns here.
            if(e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            e.NewElement.PropertyChanged += OnElementPropertyChanged;
        }

        protected void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Errors from reaching the child are swallowed, so a property change never fails
                // because of this step.
                if (ChildCount > 0)
                {
                    GetChildAt(0).HorizontalScrollBarEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Returning false lets touches reach child views instead of being taken for scrolling.
            if (Element.InputTransparent)
            {
                return false;
            }

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
