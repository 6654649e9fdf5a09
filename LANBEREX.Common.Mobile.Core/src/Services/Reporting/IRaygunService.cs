using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services.Reporting
{
	/// <summary>
	/// Raygun service is a crash and usage reporting service that send reports a dashboard for teams to monitor and take action on app issues.
	/// </summary>
	public interface IRaygunService
	{
		/// <summary>
		/// Sent the Exception to your application's dashboard asynchronously in the background
		/// </summary>
		/// <param name="e">the exception to send</param>
		void SendInBackground(System.Exception e);

		/// <summary>
		/// Sent the Exception to your application's dashboard asynchronously in the background with custom tags
		/// </summary>
		/// <param name="e">the exception to send</param>
		/// <param name="tags">An optional list of tags to attach to the error</param>
		void SendInBackground(System.Exception e, List<string> tags);

		/// <summary>
		/// Sent the Exception to your application's dashboard asynchronously in the background with custom attributes
		/// </summary>
		/// <param name="e">the exception to send</param>
		/// <param name="attrs">An optional dictionary of key-value pairs to be sent along with the error report. These will only be shown in the details tab, and are useful for custom tracking</param>
		void SendInBackground(System.Exception e, Dictionary<string, object> attrs);

		/// <summary>
		/// Sent the Exception to your application's dashboard asynchronously in the background with custom tags and custom attributes
		/// </summary>
		/// <param name="e">the exception to send</param>
		/// <param name="tags">An optional list of tags to attach to the error</param>
		/// <param name="attrs">An optional dictionary of key-value pairs to be sent along with the error report. These will only be shown in the details tab, and are useful for custom tracking</param>
		void SendInBackground(System.Exception e, List<string> tags, Dictionary<string, object> attrs);

		/// <summary>
		/// Registers Raygun against the activity for capturing crash reports.
		/// </summary>
		/// <param name="activity">Platform specific context required by ParentApplication.Register(activity)</param>
		void RegisterForCrashReporting(object activity = null);

		/// <summary>
		/// Logs a page view event.
		/// </summary>
		void LogPageView(string name, long milliseconds);

		/// <summary>
		/// Logs a network event.
		/// </summary>
		void LogNetworkCall(string name, long milliseconds);
	}
}
