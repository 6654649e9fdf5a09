using System;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	/// <summary>
	/// Time provider injection service to help with unit testing and time manipulation in release builds.
	/// </summary>
	public interface ITimeProvider
	{
		/// <summary>
		/// Use this instead of DateTimeOffset.Now so that tests can control the time.
		/// </summary>
		DateTimeOffset CurrentDateTime { get; }
	}
}
