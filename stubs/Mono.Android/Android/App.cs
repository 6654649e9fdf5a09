// Stand-in for Mono.Android's Android.App: Application (the process-wide Context and the main
// loop's SynchronizationContext), Activity (started by a host through PerformCreate) and the
// manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public class Application : Context
    {
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        static Application _current;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            _current = this;
        }

        public Application(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _current = this;
        }

        /// <summary>The application context: the last Application created, or a plain one.</summary>
        public static Context Context => _current ?? new Application();

        /// <summary>The main loop's context.</summary>
        public static SynchronizationContext SynchronizationContext => Looper.MainLooper.SynchronizationContext;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);

        internal void DispatchActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            foreach (var callback in _callbacks.ToList())
                callback.OnActivityCreated(activity, savedInstanceState);
        }
    }

    public partial class Activity : Context
    {
        public Activity()
        {
        }

        public Activity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Application Application => (Application)Application.Context;

        public Window Window { get; } = new Window();

        /// <summary>The activity shown: the last one started.</summary>
        internal static Activity Foreground { get; private set; }

        /// <summary>The activities started, in order.</summary>
        internal static readonly List<Activity> Started = new List<Activity>();

        /// <summary>What the system does to start an activity: a host calls it on the main loop.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            Foreground = this;
            Started.Add(this);
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.DispatchActivityCreated(this, savedInstanceState);
        }

        /// <summary>The system asks the user, who grants them; the answer comes on the main loop.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Looper.MainLooper.Post(() =>
            {
                lock (Granted)
                    Granted.UnionWith(permissions);
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
            });
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>
        /// The system answers on the main loop: a request to enable Bluetooth turns the adapter on
        /// (the user agrees); no other activity is installed here.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            Looper.MainLooper.Post(() =>
            {
                var enabled = intent.Action == BluetoothAdapter.ActionRequestEnable && BluetoothAdapter.DefaultAdapter.Enable();
                OnActivityResult(requestCode, enabled ? Result.Ok : Result.Canceled, null);
            });
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>
        /// The back key, with nothing in the activity to take it: Android finishes the activity and
        /// shows what is behind it. Here only the log tells of it; the host's screen stays.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Android.Util.Log.Info("Activity", GetType().Name + " finishes (back)");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.App
{
    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public enum NotificationVisibility
    {

        Private = 0,

        Public = 1
    }

    public partial class Notification : Java.Lang.Object, IParcelable
    {
        public Icon SmallIcon { get; internal set; }

        public Bundle Extras { get; } = new Bundle();
    }

    /// <summary>The status bar: it keeps the posted notifications until they are cancelled.</summary>
    public sealed partial class NotificationManager : Java.Lang.Object
    {
        readonly List<Android.Service.Notification.StatusBarNotification> _active = new List<Android.Service.Notification.StatusBarNotification>();

        internal static NotificationManager System { get; } = new NotificationManager();

        NotificationManager()
        {
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            lock (_active)
            {
                Cancel(tag, id);
                _active.Add(new Android.Service.Notification.StatusBarNotification(tag, id, notification));
            }
        }

        public void Cancel(string tag, int id)
        {
            lock (_active)
                _active.RemoveAll(n => n.Tag == tag && n.Id == id);
        }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (_active)
                return _active.ToArray();
        }
    }
}

namespace Android.Service.Notification
{
    public sealed class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(string tag, int id, Android.App.Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }

        public int Id { get; }

        public Android.App.Notification Notification { get; }
    }
}
