// Stand-in for Mono.Android's Android.Content: Context with its system services, Intent, and the
// broadcast delivery of the system (to receivers declared with [BroadcastReceiver]/[IntentFilter]).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";

        protected Context()
        {
        }

        protected Context(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            BluetoothService => BluetoothManager.System,
            _ => OtherSystemService(name)
        };

        /// <summary>
        /// Delivers the intent on the main loop to a new instance of each receiver whose
        /// [IntentFilter] names its action.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            var receivers = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
                .ToList();
            foreach (var type in receivers)
                Looper.MainLooper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent));
        }
    }

    public partial class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v as string : null;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }
}
