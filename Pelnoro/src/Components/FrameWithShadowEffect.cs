using LANBEREX.Common.Mobile.Effects.Shadow;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// A frame that casts its shadow through the platform shadow effect
    /// (<see cref="ShadowExtensions"/>) while HasShadow is set, with its ShadowRadius and
    /// ShadowColor; a radius left unset takes the effect's default one.
    /// </summary>
    public class FrameWithShadowEffect : AdvancedFrame
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != HasShadowProperty.PropertyName
                && propertyName != ShadowRadiusProperty.PropertyName
                && propertyName != ShadowColorProperty.PropertyName)
            {
                return;
            }
            if (!HasShadow)
            {
                return;
            }
            if (ShadowRadius < 0)
            {
                this.ShadowEffectForFrame(ShadowColor);
            }
            else
            {
                this.ShadowEffectForFrame(new Size(10, 10), (int)ShadowRadius, ShadowColor);
            }
        }
    }
}
