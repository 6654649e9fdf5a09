/*
 * Runs Android speech recognition and hands the cleaned-up top match to the caller's delegate.
 * Start stores the callbacks, creates a recognizer whose listener is MainActivity, asks for audio
 * permission and starts listening. Results reach the class through the public OnResult,
 * OnRMSChanged and OnAuthPermissionReturned methods. A non-null CallBack marks a session in
 * progress; OnResult with matches, or Cancel, clears it. RequestPermissions keeps a one-shot
 * delegate that OnAuthPermissionReturned calls, clears, and follows with the OnPermissionCallback
 * event.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Speech;
using Android.Runtime;
using AndroidX.Core.Content;
using LANBEREX.Common.Mobile.Core.Services;

namespace Pelnoro.Droid.Services
{
    public class SpeechToTextService :  ISpeechToTextService
    {
		/// <summary>
		/// Matches "bg" directly followed by digits, e.g. "bg120".
		/// </summary>
		const string bgPattern = "bg(\\d+)";
		const string logPattern = "(l|L)ogue";

		public static readonly int VOICE = 10;

		public static readonly int REQUEST_RECORD_PERMISSION = 100;

		OnSpeechDelegate CallBack;
		OnRMSChanged OnRMSCallback;
		SpeechRecognizer speech;
		OnPermissionsDelegate OnPermissions;
		MainActivity MainActivity { get; }

		public SpeechToTextService(MainActivity mainActivity)
        {
			this.MainActivity = mainActivity;
        }

        public void Start(OnSpeechDelegate callBack, OnRMSChanged rmsCallback)
        {
			// A session is already running, so this call only ends it: the old delegate receives
			// null and the new callbacks are dropped.
			if (CallBack != null)
			{
				Cancel();
				return;
			}

			OnRMSCallback = rmsCallback;
			CallBack = callBack;
			speech = SpeechRecognizer.CreateSpeechRecognizer(MainActivity);
			speech.SetRecognitionListener(MainActivity);
			var intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
			intent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
			intent.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);

			AndroidX.Core.App.ActivityCompat.RequestPermissions(MainActivity, new string[] { Android.Manifest.Permission.RecordAudio }, REQUEST_RECORD_PERMISSION);
			speech.StartListening(intent);
		}

		public void OnResult(IList<string> matches)
		{
			if (matches != null && matches.Count != 0)
			{
				string first = matches[0];
				var bgMatch = Regex.Match(first, bgPattern);
				if (bgMatch.Success)
				{
					// Replaces every "bg" in the text, so "bg120" becomes "bg 120".
					first = first.Replace("bg", "bg ");
				}

				// Any casing of "logue" becomes "log", e.g. "Dialogue" gives "Dialog".
				first = Regex.Replace(first, logPattern, "log", RegexOptions.IgnoreCase);
				
				CallBack(first);
				CallBack = null;
			}
			// Destroyed even with no matches; CallBack then stays set, so the next Start cancels
			// instead of listening.
			speech.Destroy();
		}

		public void Cancel()
		{
			if (CallBack != null)
				CallBack(null);
			CallBack = null;
			speech.Destroy();
		}

		public void Stop()
		{
			if (speech != null)
				speech.StopListening();
		}

		public void OnRMSChanged(float rms)
		{
			if (OnRMSCallback != null)
				OnRMSCallback((rms + 2) / 12);
		}


		public AuthorizationStatus GetAuthorizationStatus()
		{
			if (ContextCompat.CheckSelfPermission(MainActivity, Android.Manifest.Permission.RecordAudio) == Permission.Granted)
				return AuthorizationStatus.Authorized;
			else
				return AuthorizationStatus.AuthorizationDenied;
		}

		public void Init()
		{
			
		}

		public void RequestPermissions(OnPermissionsDelegate onPermissions)
		{
			OnPermissions = onPermissions;
			AndroidX.Core.App.ActivityCompat.RequestPermissions(MainActivity, new string[] { Android.Manifest.Permission.RecordAudio }, REQUEST_RECORD_PERMISSION);
		}

		public void OnAuthPermissionReturned(AuthorizationStatus status)
		{
			if (OnPermissions != null)
				OnPermissions(status);
			OnPermissions = null;
			OnPermissionCallback?.Invoke(this, GetAuthorizationStatus());
		}

		public event EventHandler<AuthorizationStatus> OnPermissionCallback;
	}
}
