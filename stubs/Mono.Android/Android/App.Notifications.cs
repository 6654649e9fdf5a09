// Stand-in for more of Mono.Android's Android.App (with Android.Telephony and Android.OS.Handler):
// the activity's intent, new intents and finishing; notification channels and builders; pending
// intents and the alarm manager that sends them at their time; the process importance; dialogs that
// keep their buttons (nothing is drawn: a host presses them with GetButton(...).PerformClick()).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>What the system does when an intent reaches a running activity.</summary>
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public void RunOnUiThread(Action action) => Looper.MainLooper.Post(action);

        /// <summary>
        /// Only marks the activity as finishing. No OnPause, OnStop or OnDestroy follows and
        /// nothing leaves the screen, while Android tears the activity down.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>
        /// Marks only this activity, as Finish does. Android also finishes the activities below it
        /// in the task that share its affinity.
        /// </summary>
        public void FinishAffinity() => IsFinishing = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2
    }

    public sealed partial class IntentFilterAttribute
    {
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }

        /// <summary>
        /// Categories are not checked here, and a filter without a data scheme takes no intent.
        /// Android requires each category of the intent to be in the filter, and matches a filter
        /// with no data against intents that carry no data.
        /// </summary>
        internal bool Takes(Intent intent) =>
            intent.Component == null && Actions.Contains(intent.Action) && DataScheme != null
            && intent.Data?.Scheme == DataScheme && (DataHost == null || intent.Data.Host == DataHost);
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShowBadge { get; private set; } = true;

        public void SetShowBadge(bool showBadge) => ShowBadge = showBadge;
    }

    public partial class Notification
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public string ChannelId { get; private set; }
        public long When { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent DeleteIntent { get; private set; }

        public override string ToString() =>
            $"Notification(channel={ChannelId} title={Extras.GetString(ExtraTitle)} text={Extras.GetString(ExtraText)})";

        public sealed class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();

            public Builder(Context context, string channelId)
            {
                _n.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { _n.SmallIcon = new Icon(icon); return this; }
            public Builder SetContentTitle(string title) { _n.Extras.PutString(ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { _n.Extras.PutString(ExtraText, text); return this; }
            public Builder SetWhen(long when) { _n.When = when; return this; }
            /// <summary>
            /// The argument is ignored here, while Android records in the notification whether its
            /// time is shown.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetDeleteIntent(PendingIntent intent) { _n.DeleteIntent = intent; return this; }
            public Notification Build() => _n;
        }
    }

    public sealed partial class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// A second call with the same id replaces the whole channel here. Android keeps an
        /// existing channel and updates only its name, its description and, within limits, its
        /// importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return _channels.TryGetValue(channelId, out var c) ? c : null;
        }

        public void CancelAll()
        {
            foreach (var n in GetActiveNotifications())
                Cancel(n.Tag, n.Id);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 67108864,
        UpdateCurrent = 134217728,
        CancelCurrent = 268435456,
        NoCreate = 536870912,
        OneShot = 1073741824
    }

    /// <summary>
    /// A token for sending an intent later: one per request code and intent (as filterEquals tells),
    /// found again by an equal request.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> Live = new List<PendingIntent>();
        readonly Context _context;
        readonly bool _broadcast;
        readonly int _requestCode;

        PendingIntent(Context context, bool broadcast, int requestCode, Intent intent)
        {
            _context = context;
            _broadcast = broadcast;
            _requestCode = requestCode;
            Intent = intent;
        }

        internal Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(context, true, requestCode, intent, flags);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(context, false, requestCode, intent, flags);

        /// <summary>
        /// Immutable and OneShot change nothing here, while on Android a one-shot pending intent
        /// can be sent only once.
        /// </summary>
        static PendingIntent Get(Context context, bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Live)
            {
                var existing = Live.FirstOrDefault(p => p._broadcast == broadcast && p._requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    Live.Remove(existing);
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.Intent = intent;
                    return existing;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return null;
                var created = new PendingIntent(context, broadcast, requestCode, intent);
                Live.Add(created);
                return created;
            }
        }

        /// <summary>
        /// Only forgets the token, so a later Send on it still delivers. Android throws a
        /// CanceledException when a cancelled pending intent is sent.
        /// </summary>
        public void Cancel()
        {
            lock (Live)
                Live.Remove(this);
        }

        /// <summary>Delivers the intent: to the receiver it names (or that listen for it), or to an activity.</summary>
        public void Send()
        {
            var intent = Intent;
            if (!_broadcast)
            {
                _context.StartActivity(intent);
                return;
            }
            if (intent.Component == null)
            {
                _context.SendBroadcast(intent);
                return;
            }
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                    && ((t.GetCustomAttributes(typeof(BroadcastReceiverAttribute), false).FirstOrDefault() as BroadcastReceiverAttribute)?.Name ?? t.FullName) == intent.Component);
            if (type != null)
                Looper.MainLooper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(_context, intent));
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    /// <summary>
    /// Sends pending intents at their time (wall clock in milliseconds since 1970, UTC); one alarm per
    /// pending intent, a new one replacing the old.
    /// </summary>
    public sealed class AlarmManager : Java.Lang.Object
    {
        public const long IntervalHour = 3600000;
        public const long IntervalDay = 86400000;

        internal static readonly AlarmManager System = new AlarmManager();

        readonly Dictionary<PendingIntent, Timer> _alarms = new Dictionary<PendingIntent, Timer>();

        /// <summary>
        /// The alarm type is ignored, so every trigger time counts as wall-clock milliseconds since
        /// 1970, even for the elapsed-realtime types, which Android measures from boot. Set also
        /// fires on time here, whereas Android may defer such an alarm.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(triggerAtMillis, 0, operation);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Schedule(triggerAtMillis, 0, operation);

        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) =>
            Schedule(triggerAtMillis, intervalMillis, operation);

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms)
            {
                if (_alarms.Remove(operation, out var timer))
                    timer.Dispose();
            }
        }

        void Schedule(long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Cancel(operation);
            var due = Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            lock (_alarms)
            {
                _alarms[operation] = new Timer(_ =>
                {
                    if (intervalMillis <= 0)
                        Cancel(operation);
                    operation.Send();
                }, null, due, intervalMillis > 0 ? intervalMillis : Timeout.Infinite);
            }
        }
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager System = new ActivityManager();

        /// <summary>The app is in the foreground while the activity last started is shown (not finished).</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var activity = Activity.Foreground;
            outState.Importance = activity != null && !activity.IsFinishing ? Importance.Foreground : Importance.Cached;
        }

        public enum Importance
        {
            Foreground = 100,
            Visible = 200,
            Service = 300,
            Cached = 400
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    /// <summary>A dialog: its buttons are kept, and pressing one runs its handler and closes it.</summary>
    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        static readonly List<AlertDialog> _showing = new List<AlertDialog>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsShowing { get; private set; }
        bool _cancelable = true;

        public event EventHandler CancelEvent;

        /// <summary>Stand-in only: the dialogs on the screen, for a host to read and press.</summary>
        public static IReadOnlyList<AlertDialog> Showing
        {
            get { lock (_showing) return _showing.ToList(); }
        }

        public void Show()
        {
            IsShowing = true;
            lock (_showing)
                _showing.Add(this);
            Android.Util.Log.Info("AlertDialog", $"{Title}: {Message} [{string.Join(" | ", _buttons.Values.Select(b => b.Text))}]");
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (_showing)
                _showing.Remove(this);
        }

        /// <summary>Closes the dialog without a button, telling its cancel listeners.</summary>
        public void Cancel()
        {
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The back key on the dialog: it is cancelled if the app let it be.</summary>
        public virtual void OnBackPressed()
        {
            if (_cancelable)
                Cancel();
        }

        /// <summary>
        /// Each call builds a new Button, and one is returned even before Show. Android keeps one
        /// button per slot and returns null until the dialog has been created.
        /// </summary>
        public Android.Widget.Button GetButton(int whichButton)
        {
            if (!_buttons.TryGetValue((DialogButtonType)whichButton, out var b))
                return null;
            var button = new Android.Widget.Button(null) { Text = b.Text };
            button.Click += (s, e) =>
            {
                Dismiss();
                b.Handler?.Invoke(this, new DialogClickEventArgs(whichButton));
            };
            return button;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog._cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);

            Builder Button(DialogButtonType type, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[type] = (text, handler);
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }
}

namespace Android.Content
{
    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
        UiMode = 512,
        ScreenLayout = 256,
        SmallestScreenSize = 2048
    }
}

namespace Android.Telephony
{
    /// <summary>The headless device has no SIM: no operator.</summary>
    public sealed class TelephonyManager : Java.Lang.Object
    {
        public string NetworkOperatorName => string.Empty;
    }
}

namespace Android.OS
{
    public sealed class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }
    }
}

namespace Android.Widget
{
    public partial class Button
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }
}
