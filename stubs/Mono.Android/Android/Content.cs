// Stand-in for Mono.Android's Android.Content: Context with its system services, Intent, and the
// broadcast delivery of the system (to receivers declared with [BroadcastReceiver]/[IntentFilter]).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string NotificationService = "notification";

        /// <summary>Granted at install (normal permissions); the others when the user agrees.</summary>
        internal static readonly HashSet<string> Granted = new HashSet<string> { Manifest.Permission.Bluetooth, Manifest.Permission.BluetoothAdmin };

        protected Context()
        {
        }

        protected Context(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Resources Resources => Resources.Shared;

        public Resources.Theme Theme { get; } = new Resources.Theme();

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            BluetoothService => BluetoothManager.System,
            NotificationService => NotificationManager.System,
            _ => OtherSystemService(name)
        };

        /// <summary>Drawable resources have no pixels here; id 0 names none.</summary>
        public Drawable GetDrawable(int id) => id == 0 ? null : new Drawable();

        public Permission CheckSelfPermission(string permission)
        {
            lock (Granted)
                return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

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

        public Intent PutExtra(string name, Java.IO.ISerializable value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public IParcelable GetParcelableExtra(string name) => _extras.TryGetValue(name, out var v) ? v as IParcelable : null;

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

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    /// <summary>The one set of resources: a 420 dpi screen at the default font scale.</summary>
    public partial class Resources : Java.Lang.Object
    {
        internal const float Density = 2.625f;

        internal static Resources Shared { get; } = new Resources();

        /// <summary>The system's resources (here the one set). An instance member, so that a view's
        /// code can reach it through its Resources property.</summary>
        public Resources System => Shared;

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>A theme with no attributes of its own.</summary>
        public sealed class Theme : Java.Lang.Object
        {
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs) => false;
        }
    }

    public partial class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }

    public class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}
