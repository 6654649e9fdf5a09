using System;
using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services
{
	public delegate void OnSpeechDelegate(string message);
	/// <summary>
	/// Per the contract below, rms is a number from 0 to 10.
	/// </summary>
	public delegate void OnRMSChanged(float rms);

	public delegate void OnPermissionsDelegate(AuthorizationStatus status);
	/// <summary>
	/// The numeric values are set explicitly, so keep them as they are when persisting or comparing
	/// them as integers.
	/// </summary>
	public enum AuthorizationStatus
	{
		/// <summary>
		/// Authorized is 0, the default value of the enum, so an unset status reads as Authorized.
		/// </summary>
		Authorized = 0,
		AuthorizationDenied = 1,
		Unknown = 2
	}
	/// <summary>
	/// Cross platform service to handle Speech to Text using native platform speech API's
	/// </summary>
	public interface ISpeechToTextService
	{
		/// <summary>
		/// Event of the permissions callback
		/// </summary>
		event EventHandler<AuthorizationStatus> OnPermissionCallback;

		/// <summary>
		/// Start the speech to text service
		/// </summary>
		void Start(OnSpeechDelegate callback, OnRMSChanged rmsCallback = null);

		/// <summary>
		/// Gets the current authorization status
		/// </summary>
		/// <returns>The authorization status</returns>
		AuthorizationStatus GetAuthorizationStatus();

		/// <summary>
		/// Initialize the Service
		/// </summary>
		void Init();

		/// <summary>
		/// Cancel the speech recognition
		/// </summary>
		void Cancel();

		/// <summary>
		/// Ask the user for permission to access speech recognition services
		/// </summary>
		/// <param name="onPermissions">Callback to let you know if recognition service is available</param>
		void RequestPermissions(OnPermissionsDelegate onPermissions);

		/// <summary>
		/// Used internally by the implementations to let your permission callbacks know how the user responsed
		/// </summary>
		void OnAuthPermissionReturned(AuthorizationStatus authorizationStatus);

		/// <summary>
		/// Handle the response from the speech to text service
		/// </summary>
		void OnResult(IList<string> matches);

		/// <summary>
		/// Update the RMS value from the speech to text 
		/// </summary>
		/// <=param name="rms">number 0 - 10</param>
		void OnRMSChanged(float rms);

		/// <summary>
		/// Stop recognizing speech.
		/// </summary>
		void Stop();
	}

}
