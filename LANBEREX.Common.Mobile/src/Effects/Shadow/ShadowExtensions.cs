using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace LANBEREX.Common.Mobile.Effects.Shadow
{
  public static class ShadowExtensions
  {
    /// <summary>
    /// Sets the shadow effect using default/predefined values.
    /// </summary>
    /// <param name="frame">The frame.</param>
    /// <param name="shadowColor">Shadow color</param>
    public static void ShadowEffectForFrame(this Frame frame, Color shadowColor)
    {
      // Default shadow: offset 10,10 and radius 12.
      frame.ShadowEffectForFrame(new Size(10, 10), 12, shadowColor);
    }

    /// <summary>
    /// build effects for iOS and Android
    /// </summary>
    /// <param name="frame">The frame.</param>
    /// <param name="shadowOffset">The shadow offset</param>
    /// <param name="shadowRadius">The shadow radius</param>
    /// <param name="shadowColor">The shadow color</param>
    public static void ShadowEffectForFrame(this Frame frame, Size shadowOffset, int shadowRadius, Color shadowColor)
    {
      if (Device.RuntimePlatform == Device.iOS)
      {
        // iOS uses a real shadow at fixed 0.2 opacity; the colour, offset and radius apply only
        // here.
        frame.On<iOS>().SetIsShadowEnabled(true)
          .SetShadowColor(shadowColor)
          .SetShadowOffset(shadowOffset)
          .SetShadowOpacity(0.2)
          .SetShadowRadius(shadowRadius);
      }
      else
      {
        // Android takes only a fixed elevation, ignoring the given colour, offset and radius.
        frame.On<Android>().SetElevation(75.0f);
      }
    }
  }
}
