using Xamarin.Forms;

namespace Pelnoro.Utils
{
    public static class ResourceUtil
    {
        /// <summary>
        /// The application resource under key; an OnPlatform resource gives its value for the
        /// platform the app runs on.
        /// </summary>
        public static T GetPlatformAdjustedValue<T>(string key)
        {
            var value = Application.Current.Resources[key];
            if (value is OnPlatform<T> onPlatform)
            {
                return onPlatform;
            }
            return (T)value;
        }
    }
}
