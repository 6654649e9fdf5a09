/*
 * Frame that rounds its corners to half its measured height, giving pill-shaped ends, and widens
 * its side padding so content stays clear of the curves. It also applies a black shadow effect on
 * each measure that yields a positive height.
 */
using System;
using LANBEREX.Common.Mobile.Effects.Shadow;
using Xamarin.Forms;

namespace Pelnoro.Components {
    
    public class PillFrame : Frame {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            var sized = base.OnMeasure(widthConstraint, heightConstraint);
            
            if (sized.Request.Height > 0) {

                // E.g. height 40 gives corner radius 20 and minimum side padding 10.
                var corners = (float)(sized.Request.Height / 2); 
                CornerRadius = corners;

                var minPadding = corners // Width of the arc
                                 / 2f; // Width of the middle of the arc

                // Padding is rewritten only when a side is too small, and Top and Bottom are kept.
                if(Padding.Left < minPadding || Padding.Right < minPadding) {
                    Padding = new Thickness() {
                        Left = Math.Max(Padding.Left, minPadding), 
                        Right = Math.Max(Padding.Right, minPadding), 
                        Top = Padding.Top, 
                        Bottom = Padding.Bottom,
                    };
                }

				this.ShadowEffectForFrame(Color.Black);
            }

            return sized;
        }
    }
}
