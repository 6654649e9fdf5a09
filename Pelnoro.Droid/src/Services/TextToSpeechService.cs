/*
 * Speaks text with Android TextToSpeech and creates the engine on the first Speak call.
 */
using System;
using Android.Runtime;
using Android.Speech.Tts;
using LANBEREX.Common.Mobile.Core.Services;
using Java.Lang;
using Application = Android.App.Application;
using Debug = System.Diagnostics.Debug;

namespace Pelnoro.Droid.Services
{
	public class TextToSpeechService : Java.Lang.Object, ITextToSpeechService, TextToSpeech.IOnInitListener
	{
		private TextToSpeech speaker;

		private string toSpeak;

		public void Speak(string text)
		{
			// Kept because the first call cannot speak until OnInit reports the engine ready;
			// OnInit then speaks the latest text.
			toSpeak = text;
			if (speaker == null)
			{
				speaker = new TextToSpeech(Application.Context, this);
			}
			else
			{
				// Flush drops whatever is still being spoken or queued.
				speaker.Speak(toSpeak, QueueMode.Flush, null, null);
			}
		}

		public void OnInit(OperationResult status)
		{
			if (status.Equals(OperationResult.Success))
			{
				speaker.Speak(toSpeak, QueueMode.Flush, null, null);
			}
		}

		public void Dispose()
		{
		}
	}
}
