// Stand-in for Mindscape.Raygun4Net (the Xamarin.Android client): a report is built from the
// exception with its tags and custom data, handed to SendingMessage (which may change or cancel it)
// and written to the log instead of being sent; timings (Pulse) are written to the log too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mindscape.Raygun4Net
{
    public class RaygunClientBase
    {
        public event EventHandler<RaygunSendingMessageEventArgs> SendingMessage;

        /// <summary>Raises SendingMessage and writes the report unless a handler cancelled it.</summary>
        protected void Report(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            var message = new RaygunMessage
            {
                Details = new RaygunMessageDetails
                {
                    Error = exception?.GetType().FullName + ": " + exception?.Message,
                    Tags = tags == null ? null : new List<string>(tags),
                    UserCustomData = userCustomData
                }
            };
            var args = new RaygunSendingMessageEventArgs(message);
            SendingMessage?.Invoke(this, args);
            if (args.Cancel)
                return;
            var details = message.Details;
            Android.Util.Log.Error("Raygun", $"crash report: {details.Error} tags=[{string.Join(", ", details.Tags ?? new List<string>())}]"
                + $" data=[{string.Join(", ", Entries(details.UserCustomData))}]\n{exception?.StackTrace}");
        }

        static IEnumerable<string> Entries(IDictionary data)
        {
            if (data == null)
                yield break;
            foreach (DictionaryEntry e in data)
                yield return $"{e.Key}={e.Value}";
        }
    }

    public class RaygunClient : RaygunClientBase
    {
        readonly string _apiKey;

        RaygunClient(string apiKey)
        {
            _apiKey = apiKey;
        }

        public static RaygunClient Current { get; private set; }

        /// <summary>Makes the client that reports crashes (Current).</summary>
        public static void Attach(string apiKey) => Current = new RaygunClient(apiKey);

        /// <summary>Times the activity's pages (Pulse).</summary>
        public static void AttachPulse(Android.App.Activity activity) =>
            Android.Util.Log.Info("Raygun", $"pulse attached to {activity?.GetType().Name}");

        public void Send(Exception exception, IList<string> tags) => Report(exception, tags, null);

        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData) =>
            Task.Run(() => Report(exception, tags, userCustomData));

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds) =>
            Android.Util.Log.Info("Raygun", $"pulse {eventType} {name} {milliseconds} ms");
    }

    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall
    }

    public class RaygunSendingMessageEventArgs : EventArgs
    {
        public RaygunSendingMessageEventArgs(RaygunMessage message)
        {
            Message = message;
        }

        public RaygunMessage Message { get; }

        public bool Cancel { get; set; }
    }

    public class RaygunMessage
    {
        public RaygunMessageDetails Details { get; set; }
    }

    public class RaygunMessageDetails
    {
        public string Error { get; set; }

        public IList<string> Tags { get; set; }

        public IDictionary UserCustomData { get; set; }
    }
}
