// Stand-in for Mono.Android's Android.App: Application (the process-wide Context and the main
// loop's SynchronizationContext), Activity (started by a host through PerformCreate) and the
// manifest attributes.
using System;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public partial class Application : Context
    {
        static Application _current;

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

        /// <summary>What the system does to start an activity: a host calls it on the main loop.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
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
