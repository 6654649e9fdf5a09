// Stand-in for more of Mono.Android's Android.Content (with Java.IO.File, Android.Net.Uri,
// Android.Provider.Settings, Android.Content.PM, Android.Content.Res and Android.Preferences): the
// app's private data folder (FilesDir, CacheDir, shared_prefs/) under Context.DataDirectory, shared
// preferences kept as Android's XML files, explicit intents and activities started by intent, the
// package manager, location, custom tabs, the display metrics and the app's resource ids (found in its generated Resource
// class), the app's assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string AlarmService = "alarm";
        public const string ActivityService = "activity";
        public const string TelephonyService = "phone";
        public const string LocationService = "location";

        /// <summary>
        /// The app's private folder (/data/data/PACKAGE on a phone): the PELNORO_APP_DATA
        /// environment variable, else pelnoro/data under the user's local application data. A host
        /// or test sets it before the app starts.
        /// </summary>
        public static string DataDirectory { get; set; } = Environment.GetEnvironmentVariable("PELNORO_APP_DATA")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pelnoro", "data");

        /// <summary>Raised for an intent that no activity of the app takes: the other apps (browser, dialer, settings) a host plays.</summary>
        public static event Action<Intent> ExternalActivityStarted;

        /// <summary>
        /// The package name is a fixed string in this stub. On Android it is the package the app's
        /// manifest declares.
        /// </summary>
        public virtual string PackageName => "com.bd.dh.ralrenor";

        public virtual Context ApplicationContext => Application.Context;

        public Java.IO.File FilesDir => Folder("files");

        public Java.IO.File CacheDir => Folder("cache");

        public AssetManager Assets { get; } = new AssetManager();

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        static Java.IO.File Folder(string name)
        {
            var path = System.IO.Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            SharedPreferences.Open(System.IO.Path.Combine(DataDirectory, "shared_prefs", name + ".xml"));

        /// <summary>
        /// Starts the app's activity whose [IntentFilter] takes the intent (on the main loop, with
        /// the intent; a single-task activity that runs already gets it as a new intent); any
        /// other intent goes to another app.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes<App.IntentFilterAttribute>(false).Any(f => f.Takes(intent)));
            if (type == null)
            {
                Android.Util.Log.Info("ActivityManager", $"START {intent.Action} {intent.Data} (another app)");
                ExternalActivityStarted?.Invoke(intent);
                return;
            }
            var running = type.GetCustomAttribute<App.ActivityAttribute>()?.LaunchMode == App.LaunchMode.SingleTask
                ? Activity.Started.LastOrDefault(a => a.GetType() == type && !a.IsFinishing) : null;
            // The intent's Flags (NewTask, ClearTop, SingleTop) are never read here. Only a
            // running single-task activity is reused. On Android, ClearTop and SingleTop change
            // which activity gets the intent.
            Looper.MainLooper.Post(() =>
            {
                if (running != null)
                {
                    running.PerformNewIntent(intent);
                    return;
                }
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                activity.PerformCreate(null);
            });
        }

        Java.Lang.Object OtherSystemService(string name) => name switch
        {
            NotificationService => NotificationManager.System,
            AlarmService => AlarmManager.System,
            ActivityService => ActivityManager.System,
            TelephonyService => new Android.Telephony.TelephonyManager(),
            LocationService => new Android.Locations.LocationManager(),
            ConnectivityService => Android.Net.ConnectivityManager.System,
            _ => null
        };
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public partial class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri)
            : this(action)
        {
            Data = uri;
        }

        /// <summary>An explicit intent for a component of the app, named as the manifest names it.</summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type.GetCustomAttribute<BroadcastReceiverAttribute>()?.Name ?? type.FullName;
        }

        /// <summary>The class name of the component the intent is for (null for an implicit intent).</summary>
        public string Component { get; private set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ActivityFlags Flags { get; set; }

        public Intent SetClassName(Context packageContext, string className)
        {
            Component = className;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>Android's filterEquals: action, data and component (extras aside).</summary>
        internal bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && DataString == other.DataString && Component == other.Component;
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
        ClearTop = 67108864,
        SingleTop = 536870912
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>
    /// One preferences file, as Android keeps it: a map of typed values in an XML file, one
    /// instance per file in the process; an editor's changes are written when applied.
    /// </summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file))
                return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                _values[key] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(value),
                    "int" => int.Parse(value, CultureInfo.InvariantCulture),
                    "long" => long.Parse(value, CultureInfo.InvariantCulture),
                    "float" => float.Parse(value, CultureInfo.InvariantCulture),
                    _ => e.Value
                };
            }
        }

        public static SharedPreferences Open(string file)
        {
            lock (Open_)
            {
                if (!Open_.TryGetValue(file, out var prefs))
                    Open_[file] = prefs = new SharedPreferences(file);
                return prefs;
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
                return _values.ContainsKey(key);
        }

        T Get<T>(string key, T defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var v) ? (T)v : defValue;
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Write(bool clear, Dictionary<string, object> changes)
        {
            lock (_values)
            {
                if (clear)
                    _values.Clear();
                foreach (var change in changes)
                {
                    if (change.Value == null)
                        _values.Remove(change.Key);
                    else
                        _values[change.Key] = change.Value;
                }
                var map = new XElement("map", _values.Select(v => v.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", v.Key), s),
                    bool b => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b ? "true" : "false")),
                    IFormattable f => new XElement(v.Value is int ? "int" : v.Value is long ? "long" : "float",
                        new XAttribute("name", v.Key), new XAttribute("value", f.ToString(null, CultureInfo.InvariantCulture))),
                    _ => null
                }));
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_file));
                new XDocument(map).Save(_file);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            public Editor(SharedPreferences prefs)
            {
                _prefs = prefs;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                _prefs.Write(_clear, _changes);
                // The file is written before this returns and true is always returned. A failed
                // write throws out of Commit here, where Android returns false.
                return true;
            }

            /// <summary>
            /// Apply writes the file synchronously on the calling thread here. Android's Apply
            /// updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public partial class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";

        /// <summary>The headless device has Bluetooth LE and no telephony.</summary>
        public bool HasSystemFeature(string name) => name == "android.hardware.bluetooth_le";
    }
}

namespace Android.Content.Res
{
    public partial class Configuration
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
    }

    /// <summary>The app's resources: ids come from the app's generated Resource class, as in Xamarin.</summary>
    public partial class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// The metrics argument is ignored and DisplayMetrics stays as it is. Only locale and font
        /// scale are copied. On Android, UpdateConfiguration also applies the given metrics.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
        {
            Configuration.Locale = config.Locale;
            Configuration.FontScale = config.FontScale;
        }

        /// <summary>
        /// The id of a resource by name: the field NAME of the nested class TYPE (Drawable, String,
        /// ...) of a class named Resource; 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is never used, and a fully qualified name of the form package:type/entry
            // is not split. Android accepts that form and uses the package to choose the
            // resources.
            var field = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => t.DeclaringType?.Name == "Resource" && string.Equals(t.Name, defType, StringComparison.OrdinalIgnoreCase))
                .Select(t => t.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase))
                .FirstOrDefault(f => f != null);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>No dimension resources are compiled here.</summary>
        public int GetDimensionPixelSize(int id) => throw new NotFoundException(id.ToString(CultureInfo.InvariantCulture));

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    /// <summary>The APK's assets: the Assets folder beside the program.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Android.Util
{
    /// <summary>The headless phone's screen: 1080x1920 pixels at 420 dpi.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = Android.Content.Res.Resources.Density;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The Android id: 16 random hex digits made on the app's first run, kept in its data
            /// folder; other settings are not set.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = System.IO.Path.Combine(Android.Content.Context.DataDirectory, "android_id");
                lock (typeof(Secure))
                {
                    if (!File.Exists(file))
                    {
                        Directory.CreateDirectory(Android.Content.Context.DataDirectory);
                        File.WriteAllText(file, Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
                    }
                    return File.ReadAllText(file);
                }
            }
        }
    }
}

namespace Android.Locations
{
    /// <summary>Location is turned on on the headless device.</summary>
    public sealed class LocationManager : Java.Lang.Object
    {
        public bool IsLocationEnabled => true;
    }
}

namespace AndroidX.Browser.CustomTabs
{
    /// <summary>A custom tab is the browser: the URL goes to it (another app here).</summary>
    public sealed class CustomTabsIntent : Java.Lang.Object
    {
        public void LaunchUrl(Android.Content.Context context, Android.Net.Uri url) =>
            context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, url));

        public sealed class Builder : Java.Lang.Object
        {
            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;

        public string Host => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.Host : null;

        public override string ToString() => _text;
    }
}

namespace Java.IO
{
    public sealed class File : Java.Lang.Object
    {
        public File(string path)
        {
            // The path is resolved to a full path at once, so Path equals AbsolutePath. Java's
            // File keeps a relative path as given in getPath and resolves it only in
            // getAbsolutePath.
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public override string ToString() => AbsolutePath;
    }

    public class FileNotFoundException : Java.Lang.Exception
    {
        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public sealed partial class Locale
    {
        public Locale(string language, string country)
            : this(new CultureInfo(string.IsNullOrEmpty(country) ? language : language + "-" + country))
        {
        }

        public string Language => _culture.TwoLetterISOLanguageName;

        public string Country => _culture.Name.Contains('-') ? _culture.Name.Substring(_culture.Name.LastIndexOf('-') + 1) : string.Empty;

        public string ToLanguageTag() => _culture.Name;
    }
}
