/*
 * Contract for a segment bounded by settable TimeSpan start and end values.
 */
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
	public interface ITimeSegment
	{
		TimeSpan StartTime { get; set; }
		TimeSpan EndTime { get; set; }
	}
}
