using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LANBEREX.Docstore.Internal
{
    /// <summary>
    /// General utilities
    /// </summary>
    public static class DsUtilities
    {
        /// <summary>
        /// Gets the midnight.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public static DateTime GetMidnight(this DateTime date, int addDays, int minutesOffset)
        {
            // Example: 5 Mar 14:20 with addDays 1 and minutesOffset -60 gives 5 Mar 23:00. The
            // result keeps the Kind of the input date.
            return date.Date.Add(new TimeSpan(addDays, 0, minutesOffset, 0));
        }

        /// <summary>
        /// Trims the nanoseconds in DateTimeOffset object.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns>DateTimeOffset</returns>
        public static DateTimeOffset TrimNanoseconds(this DateTimeOffset dt)
        {
            // Drops the ticks below one millisecond and keeps the offset.
            return new DateTimeOffset(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond,
                dt.Offset);
        }

        /// <summary>
        /// Maps a value through f, keeping null as null.
        /// </summary>
        public static TOut? LetAs<TIn, TOut>(this TIn? value, Func<TIn, TOut> f) where TIn : struct where TOut : struct
        {
            return value.HasValue ? f(value.Value) : null;
        }

        public static DateTimeOffset TrimMilliseconds(this DateTimeOffset dt)
        {
            return new DateTimeOffset(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Offset);
        }

        public static DateTimeOffset TrimSeconds(this DateTimeOffset dt)
        {
            return new DateTimeOffset(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 0, dt.Offset);
        }

        public static DateTimeOffset TrimTime(this DateTimeOffset dt)
        {
            return new DateTimeOffset(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0, dt.Offset);
        }

        /// <summary>
        /// True when both show the same clock date and time, whatever their offsets.
        /// </summary>
        public static bool IsEqualIgnoringTimeZone(this DateTimeOffset dt, DateTimeOffset other)
        {
            return dt.DateTime == other.DateTime;
        }

        public static DateTime ConvertToDateTime(this DateTimeOffset dateTimeOffset)
        {
            //UTC
            if (dateTimeOffset.Offset.Equals(TimeSpan.Zero))
                return dateTimeOffset.UtcDateTime;
            //Local TZ
            if (dateTimeOffset.Offset.Equals(TimeZoneInfo.Local.GetUtcOffset(dateTimeOffset.DateTime)))
                return DateTime.SpecifyKind(dateTimeOffset.DateTime, DateTimeKind.Local);
            // Time zone OffSet
            return dateTimeOffset.DateTime;
        }

        public static DateTimeOffset ConvertToDateTimeOffset(this DateTime dt)
        {
            // Values at the extremes are clamped, because building a DateTimeOffset near the
            // limits can throw once the offset is applied.
            if(dt <= DateTime.MinValue || dt.Ticks <= DateTimeOffset.MinValue.UtcTicks)
                return DateTimeOffset.MinValue;

            if (dt >= DateTime.MaxValue || dt.Ticks >= DateTimeOffset.MaxValue.UtcTicks)
                return DateTimeOffset.MaxValue;

            DateTimeOffset dto;
            // ToUniversalTime treats an Unspecified value as local time, so the value is shifted
            // by the local offset and then given a zero offset.
            if (dt.Kind == DateTimeKind.Unspecified)
            {
                //UTC
                DateTime newUtc = dt.ToUniversalTime();
                dto = new DateTimeOffset(newUtc, TimeSpan.Zero);
            }
            else
            {
                dto = new DateTimeOffset(dt);
            }

            return dto;
        }

        public static string ToIsoString(this DateTimeOffset dt)
        {
            // Seconds are the finest unit kept. Example: "2020-01-02T03:04:05+01:00".
            return dt.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        /// <summary>
        /// Determines whether [is sub class or same type as] [the specified given type].
        /// </summary>
        /// <param name="givenType">Type of the given type.</param>
        /// <param name="parentClass">The parent class.</param>
        /// <returns>
        ///   <c>true</c> if [is sub class or same type as] [the specified given type]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSubClassOrSameTypeAs(Type givenType, Type parentClass)
        {
            return (givenType.GetTypeInfo().IsSubclassOf(parentClass) || givenType == parentClass);
        }

        public static IEnumerable<T> GetEnumValues<T>()
        {
            // Throws if T is not an enum type.
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Gets the median.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>double</returns>
        /// <exception cref="System.ArgumentException">Empty collection</exception>
        public static double GetMedian(this IEnumerable<double> source)
        {
            // Create a copy of the input, and sort the copy
            double[] temp = source.ToArray();
            // The sort is done on a copy, so the source order is not changed. An empty source
            // throws.
            Array.Sort(temp);

            int count = temp.Length;
            if (count == 0)
                throw new ArgumentException("Empty collection");
            if (count % 2 == 0)
            {
                // count is even, average two middle elements
                double a = temp[count / 2 - 1];
                double b = temp[count / 2];
                // Example: {4, 1, 3, 2} is sorted to {1, 2, 3, 4}, giving (2 + 3) / 2 = 2.5.
                return (a + b) / 2;
            }
            // count is odd, return the middle element
            return temp[count / 2];
        }

        public static string BytesToString(this IEnumerable<byte> bytes)
        {
            var byteArr = bytes.ToArray();
            // Each char takes two bytes in memory byte order. An odd trailing byte does not fit in
            // the char array, so BlockCopy throws for an odd length.
            var chars = new char[byteArr.Length / 2];
            Buffer.BlockCopy(byteArr, 0, chars, 0, byteArr.Length);
            return new string(chars);
        }

        public static byte[] StringToBytes(this string str)
        {
            // This is the inverse of BytesToString: two bytes per UTF-16 code unit, with no text
            // encoding.
            var bytes = new byte[str.Length * 2];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
