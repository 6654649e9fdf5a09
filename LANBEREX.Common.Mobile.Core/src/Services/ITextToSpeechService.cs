namespace LANBEREX.Common.Mobile.Core.Services
{
	/// <summary>
	/// Cross platform service to handle Text to Speech using native platform speech APIs
	/// </summary>
	public interface ITextToSpeechService
	{
		/// <summary>
		/// Speak a string of text
		/// </summary>
		/// <remarks>Product currently only supports English, but some languages use dates with
		/// dashes instead of 'SLASH', etc.Currently this is not localized in the PlatformSpeechProvider
		/// so this only speaks out English currently. We have an item in our backlog that needs to be
		/// prioritized to add this capability.</remarks>
		/// <param name="text">The string to speak</param>
		void Speak(string text);
	}
}
