using System;
using System.Globalization;
using LANBEREX.IDM.Mobile.Resources;

namespace Pelnoro
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date in the user's language, as BundleResourceManager writes it.
        /// </summary>
        public static string TranslateDate(this DateTimeOffset date)
        {
            return BundleResourceManager.TranslateDate(date);
        }

        /// <summary>
        /// The time in the user's language and clock, as BundleResourceManager writes it.
        /// </summary>
        public static string TranslateTime(this DateTimeOffset date)
        {
            return BundleResourceManager.TranslateTime(date);
        }

        /// <summary>
        /// The culture's short date pattern without the year: "M/d/yyyy" gives "M/d".
        /// </summary>
        public static string TrimYear(this DateTimeFormatInfo format)
        {
            var separators = " ,./-".ToCharArray();
            return format.ShortDatePattern.Replace("y", string.Empty).Trim(separators);
        }

        /// <summary>
        /// A time given in nanoseconds since 1970 (as Google Fit gives it), in local time.
        /// </summary>
        public static DateTimeOffset ConvertNanoSecondsToLocalDateTimeOffset(this long nanoseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(nanoseconds / 1000000).ToLocalTime();
        }
    }
}
