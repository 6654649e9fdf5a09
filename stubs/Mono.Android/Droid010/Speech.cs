// Stand-in for Mono.Android's Android.Speech and Android.Speech.Tts. There is no microphone or
// speaker: a recognizer that listens hears what a host says with SpeechRecognizer.Hear (the results
// reach its listener on the main loop); spoken text is written to the log.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Speech
{
    public interface IRecognitionListener : IJavaObject
    {
        void OnBeginningOfSpeech();
        void OnBufferReceived(byte[] buffer);
        void OnEndOfSpeech();
        void OnError(SpeechRecognizerError error);
        void OnEvent(int eventType, Bundle @params);
        void OnPartialResults(Bundle partialResults);
        void OnReadyForSpeech(Bundle @params);
        void OnResults(Bundle results);
        void OnRmsChanged(float rmsdB);
    }

    public enum SpeechRecognizerError
    {
        NetworkTimeout = 1,
        Network = 2,
        Audio = 3,
        Server = 4,
        Client = 5,
        SpeechTimeout = 6,
        NoMatch = 7
    }

    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
    }

    public sealed class SpeechRecognizer : Java.Lang.Object
    {
        public const string ResultsRecognition = "results_recognition";

        static SpeechRecognizer _listening;
        IRecognitionListener _listener;

        SpeechRecognizer()
        {
        }

        public static SpeechRecognizer CreateSpeechRecognizer(Context context) => new SpeechRecognizer();

        public void SetRecognitionListener(IRecognitionListener listener) => _listener = listener;

        public void StartListening(Intent recognizerIntent)
        {
            _listening = this;
            var listener = _listener;
            Looper.MainLooper.Post(() => listener?.OnReadyForSpeech(new Bundle()));
        }

        public void StopListening()
        {
            if (_listening == this)
                _listening = null;
        }

        public void Destroy() => StopListening();

        /// <summary>The user says text to the recognizer that is listening (false when none is).</summary>
        public static bool Hear(string text)
        {
            var recognizer = _listening;
            if (recognizer?._listener == null)
                return false;
            recognizer.StopListening();
            var results = new Bundle();
            results.PutStringArrayList(ResultsRecognition, new List<string> { text });
            Looper.MainLooper.Post(() => recognizer._listener.OnResults(results));
            return true;
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1
    }

    public sealed class TextToSpeech : Java.Lang.Object
    {
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            Looper.MainLooper.Post(() => listener.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Android.Util.Log.Info("TextToSpeech", text);
            return OperationResult.Success;
        }

        public interface IOnInitListener : IJavaObject
        {
            void OnInit(OperationResult status);
        }
    }
}
