using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.Analytics
{

	/// <summary>
	/// Service which handles sending events to Amplitude.
	/// </summary>
	public interface IAmplitudeService
	{
		/// <summary>
		/// Gets/sets the Amplitude user ID key.
		/// </summary>
		string AmplitudeUserIdKey { get; set; }


		/// <summary>
		/// Calls the AmplitudeService and saves a session entry so we know when the session started
		/// </summary>
		/// <returns>The amplitude entry async.</returns>
		/// <param name="eventType">Event type.</param>
		/// <param name="eventProperties">Event properties.</param>
		/// <param name="idmUserId">Idm user identifier.</param>
		Task SaveAmplitudeEntry(string eventType, Dictionary<string, string> eventProperties = null, string idmUserId = "", bool shouldTrackAmplitudeEvent = true);
	}
}
