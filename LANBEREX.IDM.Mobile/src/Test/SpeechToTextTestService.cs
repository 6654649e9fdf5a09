/*
 * Simulates a speech-to-text service for tests, with no microphone involved. Start spawns a thread
 * that feeds twenty random loudness levels through OnRMSChanged, waits DelayInSeconds, and records
 * MatchedString. It then spawns a second thread that hands that string to the caller's callback
 * five seconds later. Cancel gives the callback null and clears it on both the service and the
 * pending result thread, so the later result is dropped. The permission methods report Authorized
 * and otherwise do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services;

namespace LANBEREX.IDM.Mobile.Test
{
    public class SpeechToTextTestService : ISpeechToTextService
    {
        /// <summary>
        /// Static so tests can change the wait before the canned result is recorded; GetResultAsync
        /// multiplies it by 1000 into milliseconds.
        /// </summary>
        public static int DelayInSeconds = 1;
        public static string MatchedString = "Your lips move, but I can't hear what you say.";

        private OnSpeechDelegate CallBack;
        private OnRMSChanged OnRMSCallback;
        private Thread _backgroundThread;
        public event EventHandler<AuthorizationStatus> OnPermissionCallback;

        ActionThread _actionThread = null;
        ResultThread _resultThread = null;
        private Thread _backgroundThreadForResults;

        /// <summary>
        /// Cleared on each Start; ResultThread is given this same list reference.
        /// </summary>
        public List<string> MatchList;

        public SpeechToTextTestService()
        {
            System.Console.WriteLine("Speech To Text Test Service : Constructor");
            MatchList = new List<string>();
        }

        /// <summary>
        /// Because this is async void, the caller regains control at the first await while the RMS
        /// thread is already running. With DelayInSeconds at 1, the result thread starts about one
        /// second in and the callback fires about six seconds after Start.
        /// </summary>
        public async void Start(OnSpeechDelegate callback, OnRMSChanged rmsCallback = null)
        {
            System.Console.WriteLine("Speech To Text Test Service : Start");
            MatchList.Clear();
            CallBack = callback;
            OnRMSCallback = rmsCallback;
            _actionThread = new ActionThread(this);
            _backgroundThread = new Thread(_actionThread.Run);
            _backgroundThread.Start();
            string result = await GetResultAsync();

            MatchList.Add(result);

            _resultThread = new ResultThread();
            _resultThread.CallBack = CallBack;
            _resultThread.matches = MatchList;
            _backgroundThreadForResults = new Thread(_resultThread.Run);
            _backgroundThreadForResults.Start();
        }

        public void Stop()
        {
        }

        public void Init()
        {
        }

        public void Cancel()
        {
            System.Console.WriteLine("Speech To Text Test Service : Cancel");
            // The listener receives null before the references are dropped.
            CallBack?.Invoke(null);
            CallBack = null;
            if (_resultThread != null)
            {
                // Clearing the result thread's own reference stops it from delivering the canned
                // match after this point.
                _resultThread.CallBack = null;
            }
        }

        public void OnResult(IList<string> matches)
        {
            System.Console.WriteLine("Speech To Text Test Service : OnResult");
            if (matches.Count != 0)
            {
                CallBack(matches[0]);
                CallBack = null;
            }
        }

        public void OnRMSChanged(float rms)
        {
            if (OnRMSCallback != null)
            {
                // Maps the 0 to 9 values from ActionThread into roughly 0.17 to 0.92: 0 gives 2/12
                // and 9 gives 11/12.
                OnRMSCallback((rms + 2) / 12);
            }
        }

        private async Task<string> GetResultAsync()
        {
            await Task.Delay(DelayInSeconds * 1000);

            return MatchedString;
        }

        public AuthorizationStatus GetAuthorizationStatus()
        {
            return AuthorizationStatus.Authorized;
        }

        public void RequestPermissions(OnPermissionsDelegate onPermissions)
        {
        }

        public void OnAuthPermissionReturned(AuthorizationStatus authorizationStatus)
        {
        }
    }

    class ResultThread
    {
        public List<string> matches;
        public OnSpeechDelegate CallBack;

        public void Run()
        {
            Thread.Sleep(5000);
            // Reading the field once means a Cancel that clears it after the check cannot leave a
            // null to invoke.
            OnSpeechDelegate callBack = CallBack;
            if (matches.Count != 0 && callBack != null)
            {
                callBack(matches[0]);
                CallBack = null;
            }
        }
    }

    class ActionThread
    {
        SpeechToTextTestService _service;

        public ActionThread(SpeechToTextTestService service)
        {
            _service = service;
        }

        public void Run()
        {
            Random random = new Random();
            // Twenty readings 123 ms apart give about 2.5 seconds of simulated input, running
            // alongside the delay in Start.
            for (int i = 0; i < 20; i++)
            {
                int x = random.Next(10);
                _service.OnRMSChanged(x);
                Thread.Sleep(123);
            }
        }
    }
}
