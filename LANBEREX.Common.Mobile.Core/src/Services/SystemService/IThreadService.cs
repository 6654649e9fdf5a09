using System;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	/// <summary>
	/// Thread Service to make invoking tasks on a separate thread easier.
	/// </summary>
	public interface IThreadService
	{
		/// <summary>
		/// Close the application.
		/// </summary>
		void CloseApplication();

		/// <summary>
		/// Invokes the on main thread.
		/// </summary>
		/// <param name="action">Action.</param>
		void InvokeOnMainThread(Action action);
	}
}
