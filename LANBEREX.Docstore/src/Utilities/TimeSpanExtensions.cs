/*
 * Formats a TimeSpan as a clock time by adding it to today's midnight, so 13:05 gives "01:05 PM"
 * in en-US.
 */
using System;

namespace LANBEREX.Docstore.Utilities
{
	public static class TimeSpanExtensions
	{
		private const string DefaultTimeSpamFormat = "hh:mm tt";
		public static string ToFormattedDateString(this TimeSpan timeSpan, string format = null)
		{
			var today = DateTime.Today.Add(timeSpan);

			return today.ToString(format ?? DefaultTimeSpamFormat);
		}
	}
}
