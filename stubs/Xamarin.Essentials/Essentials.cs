// Stand-in for Xamarin.Essentials' Android build: the types and members that the app calls, each
// doing its work over the Android stand-in (Mono.Android) as Essentials does over Android: Platform
// (the current activity), AppInfo (the package manager), DeviceInfo (Android.OS.Build), DeviceDisplay
// (the display metrics), Connectivity (the connectivity manager and its default-network callback),
// MainThread (the main looper), Preferences (the app's default shared preferences), VersionTracking
// (the versions launched, kept in shared preferences of their own), Email and Share (intents started
// for another app).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Preferences;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        internal static Context AppContext => Application.Context;

        /// <summary>
        /// The bundle is ignored, and CurrentActivity is set only here, so it stays the activity
        /// passed in. Xamarin.Essentials' Init also follows the activity lifecycle and moves
        /// CurrentActivity to each activity that resumes.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }

    public static class AppInfo
    {
        public static string PackageName => Platform.AppContext.PackageName;

        public static string Name => Platform.AppContext.ApplicationInfo.LoadLabel(Platform.AppContext.PackageManager);

        public static string VersionString => Package.VersionName;

        public static string BuildString => Package.LongVersionCode.ToString(CultureInfo.InvariantCulture);

        static PackageInfo Package => Platform.AppContext.PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData);
    }

    public enum DevicePlatform
    {
        Android
    }

    public enum DeviceType
    {
        Physical,
        Virtual
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => Build.Manufacturer;

        public static string Model => Build.Model;

        public static string VersionString => Build.VERSION.Release;

        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>An emulator names itself in its model.</summary>
        public static DeviceType DeviceType =>
            Build.Model.Contains("Emulator") || Build.Model.Contains("Android SDK built for") ? DeviceType.Virtual : DeviceType.Physical;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>In pixels.</summary>
        public double Width { get; }

        /// <summary>In pixels.</summary>
        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Platform.AppContext.Resources.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;
    }

    public enum NetworkAccess
    {
        None,
        Local,
        Internet
    }

    public enum ConnectionProfile
    {
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    /// <summary>
    /// The network state from the connectivity manager; changes are heard through its default-network
    /// callback while anyone listens.
    /// </summary>
    public static class Connectivity
    {
        static readonly (TransportType Transport, ConnectionProfile Profile)[] Profiles =
        {
            (TransportType.Bluetooth, ConnectionProfile.Bluetooth),
            (TransportType.Cellular, ConnectionProfile.Cellular),
            (TransportType.Ethernet, ConnectionProfile.Ethernet),
            (TransportType.Wifi, ConnectionProfile.WiFi)
        };

        static EventHandler<ConnectivityChangedEventArgs> changed;
        static Callback callback;

        static ConnectivityManager Manager => (ConnectivityManager)Platform.AppContext.GetSystemService(Context.ConnectivityService);

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var network = Manager.ActiveNetwork;
                if (network == null)
                {
                    return NetworkAccess.None;
                }
                return Manager.GetNetworkCapabilities(network)?.HasCapability(NetCapability.Internet) == true ? NetworkAccess.Internet : NetworkAccess.Local;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                var manager = Manager;
                return manager.GetAllNetworks()
                    .Select(manager.GetNetworkCapabilities)
                    .Where(c => c != null)
                    .SelectMany(c => Profiles.Where(p => c.HasTransport(p.Transport)).Select(p => p.Profile))
                    .Distinct()
                    .ToList();
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Profiles)
                {
                    if (changed == null)
                    {
                        callback = new Callback();
                        Manager.RegisterDefaultNetworkCallback(callback);
                    }
                    changed += value;
                }
            }
            remove
            {
                lock (Profiles)
                {
                    changed -= value;
                    if (changed == null && callback != null)
                    {
                        Manager.UnregisterNetworkCallback(callback);
                        callback = null;
                    }
                }
            }
        }

        /// <summary>Raises ConnectivityChanged when the access or the profiles differ from the last seen.</summary>
        sealed class Callback : ConnectivityManager.NetworkCallback
        {
            NetworkAccess access = Connectivity.NetworkAccess;
            List<ConnectionProfile> profiles = Connectivity.ConnectionProfiles.ToList();

            /// <summary>
            /// This callback only hears networks coming and going. The Xamarin.Essentials callback
            /// also checks again on capability and link property changes, so a network that gains
            /// or loses internet access without being added or lost goes unnoticed here.
            /// </summary>
            public override void OnAvailable(Network network) => Check();

            public override void OnLost(Network network) => Check();

            void Check()
            {
                var nowAccess = Connectivity.NetworkAccess;
                var nowProfiles = Connectivity.ConnectionProfiles.ToList();
                if (nowAccess == access && nowProfiles.SequenceEqual(profiles))
                {
                    return;
                }
                access = nowAccess;
                profiles = nowProfiles;
                // The event is raised on the thread that runs the network callback, whereas
                // Xamarin.Essentials raises ConnectivityChanged on the main thread.
                changed?.Invoke(null, new ConnectivityChangedEventArgs(nowAccess, nowProfiles));
            }
        }
    }

    /// <summary>
    /// The app's default shared preferences. Shared preferences hold no double or date: a double is
    /// kept as its round-trip text, a DateTime as its binary long.
    /// </summary>
    public static class Preferences
    {
        static ISharedPreferences Shared => PreferenceManager.GetDefaultSharedPreferences(Platform.AppContext);

        public static bool ContainsKey(string key) => Shared.Contains(key);

        public static void Remove(string key) => Shared.Edit().Remove(key).Apply();

        public static void Clear() => Shared.Edit().Clear().Apply();

        public static string Get(string key, string defaultValue) => Shared.GetString(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Shared.GetBoolean(key, defaultValue);

        public static int Get(string key, int defaultValue) => Shared.GetInt(key, defaultValue);

        public static long Get(string key, long defaultValue) => Shared.GetLong(key, defaultValue);

        public static float Get(string key, float defaultValue) => Shared.GetFloat(key, defaultValue);

        public static double Get(string key, double defaultValue)
        {
            var text = Shared.GetString(key, null);
            return text == null ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        public static DateTime Get(string key, DateTime defaultValue) => DateTime.FromBinary(Shared.GetLong(key, defaultValue.ToBinary()));

        public static void Set(string key, string value) => Shared.Edit().PutString(key, value).Apply();

        public static void Set(string key, bool value) => Shared.Edit().PutBoolean(key, value).Apply();

        public static void Set(string key, int value) => Shared.Edit().PutInt(key, value).Apply();

        public static void Set(string key, long value) => Shared.Edit().PutLong(key, value).Apply();

        public static void Set(string key, float value) => Shared.Edit().PutFloat(key, value).Apply();

        public static void Set(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Set(key, value.ToBinary());
    }

    /// <summary>The versions of the app launched, oldest first, in shared preferences of their own.</summary>
    public static class VersionTracking
    {
        const string VersionsKey = "versions";
        static readonly object Lock = new object();
        static bool tracked;

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static string PreviousVersion { get; private set; }

        /// <summary>Records this launch of the current version (once a process).</summary>
        public static void Track()
        {
            lock (Lock)
            {
                if (tracked)
                {
                    return;
                }
                tracked = true;
                var prefs = Platform.AppContext.GetSharedPreferences("Xamarin.Essentials.VersionTracking", FileCreationMode.Private);
                var versions = prefs.GetString(VersionsKey, null)?.Split('|').ToList() ?? new List<string>();
                var current = AppInfo.VersionString;
                IsFirstLaunchForCurrentVersion = !versions.Contains(current);
                if (IsFirstLaunchForCurrentVersion)
                {
                    versions.Add(current);
                    prefs.Edit().PutString(VersionsKey, string.Join("|", versions)).Apply();
                }
                var index = versions.IndexOf(current);
                PreviousVersion = index > 0 ? versions[index - 1] : null;
            }
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }
    }

    public static class Email
    {
        /// <summary>Hands the message to the mail app.</summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:"))
                .PutExtra(Intent.ExtraSubject, message.Subject)
                .PutExtra(Intent.ExtraText, message.Body)
                .SetFlags(ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(intent);
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>Offers the file, of any type, to the apps that take it, in the system's chooser.</summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            var send = new Intent(Intent.ActionSend)
                .SetType("*/*")
                .PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(request.File.FullPath)));
            Platform.AppContext.StartActivity(Intent.CreateChooser(send, request.Title).SetFlags(ActivityFlags.NewTask));
            return Task.CompletedTask;
        }
    }
}
