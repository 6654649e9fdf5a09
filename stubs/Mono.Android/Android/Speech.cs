// Stand-in for Mono.Android's Android.Speech and Android.Speech.Tts, and Android.Manifest: the
// recognizer hears what a host says before or while it listens (Utterances, stand-in only; no
// microphone here; with nothing said for a few seconds the speech times out) and the speech
// engine writes what it speaks to the log.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}

namespace Android.Speech
{
    public enum SpeechRecognizerError
    {
        SpeechTimeout = 6,
        NoMatch = 7
    }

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

        IRecognitionListener _listener;
        bool _destroyed;

        SpeechRecognizer()
        {
        }

        /// <summary>Stand-in only: what the user says next, one phrase per listening.</summary>
        public static ConcurrentQueue<string> Utterances { get; } = new ConcurrentQueue<string>();

        public static SpeechRecognizer CreateSpeechRecognizer(Context context) => new SpeechRecognizer();

        public void SetRecognitionListener(IRecognitionListener listener) => _listener = listener;

        /// <summary>How long a listening waits for speech before it times out.</summary>
        const int SpeechTimeoutMillis = 5000, HearMillis = 100;

        /// <summary>The listening going on (0: none); a stop or a destroy ends it.</summary>
        int _session, _listening;

        /// <summary>Hears the next utterance on the main loop, said before or while listening; with none in time, the speech times out.</summary>
        public void StartListening(Intent recognizerIntent)
        {
            var session = _listening = ++_session;
            Looper.MainLooper.Post(() =>
            {
                if (_destroyed || _listener == null || session != _listening)
                    return;
                _listener.OnReadyForSpeech(new Bundle());
                Hear(session, 0);
            });
        }

        void Hear(int session, int waited)
        {
            if (_destroyed || session != _listening)
                return;
            if (!Utterances.TryDequeue(out var phrase))
            {
                if (waited < SpeechTimeoutMillis)
                {
                    Looper.MainLooper.PostDelayed(() => Hear(session, waited + HearMillis), HearMillis);
                    return;
                }
                _listening = 0;
                _listener.OnError(SpeechRecognizerError.SpeechTimeout);
                return;
            }
            _listening = 0;
            _listener.OnBeginningOfSpeech();
            _listener.OnEndOfSpeech();
            var results = new Bundle();
            results.PutStringArrayList(ResultsRecognition, new List<string> { phrase });
            _listener.OnResults(results);
        }

        /// <summary>Ends the listening going on; nothing was heard, so no speech matched.</summary>
        public void StopListening()
        {
            if (_listening != 0)
                Looper.MainLooper.Post(() => _listener?.OnError(SpeechRecognizerError.NoMatch));
            _listening = 0;
        }

        public void Destroy() => _destroyed = true;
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

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener : IJavaObject
        {
            void OnInit(OperationResult status);
        }

        /// <summary>The engine is ready at once; the listener hears so on the main loop.</summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            Looper.MainLooper.Post(() => listener.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Android.Util.Log.Info("TextToSpeech", text);
            return OperationResult.Success;
        }
    }
}
