/*
 * Classifies the device as Android, notched iPhone, plain iPhone or unknown, from the Forms
 * platform name and, on iOS, the screen size.
 */
using LANBEREX.IDM.Mobile.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelnoro.Utils
{
    public static class DeviceUtils
    {
        /// <summary>
        /// Notch iPhones (from the iPhone X) have a screen at least 812 points high.
        /// </summary>
        const double NotchScreenHeight = 812;

        public static PhoneType GetPhoneType()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return PhoneType.ANDROID;
                case Device.iOS:
                    var display = DeviceDisplay.MainDisplayInfo;
                    // Taking the longer side makes the result the same in either orientation. For
                    // example, 2436 pixels at density 3 gives 812 points, which counts as notched.
                    var height = System.Math.Max(display.Height, display.Width) / display.Density;
                    return height >= NotchScreenHeight ? PhoneType.IPHONE_NOTCH : PhoneType.IPHONE;
                default:
                    return PhoneType.UNKNOWN;
            }
        }
    }
}
