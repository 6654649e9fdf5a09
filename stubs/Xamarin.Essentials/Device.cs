// Stand-in for Xamarin.Essentials' device and app information on the Android stand-in: the
// headless phone's Build values and display, the app's package, the main loop's thread.
using System;
using System.Threading;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string Manufacturer => Build.Manufacturer;

        public static string Model => Build.Model;

        public static string VersionString => Build.VERSION.Release;

        public static DeviceType DeviceType => DeviceType.Physical;
    }

    public static class AppInfo
    {
        public static string PackageName => Application.Context.PackageName;

        /// <summary>The app's label, version name and version code, as its manifest gives them.</summary>
        public static string Name => "Pelnoro";

        public static string VersionString => "1.0.0";

        public static string BuildString => "1";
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

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Application.Context.Resources.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public static class MainThread
    {
        /// <summary>The main loop runs its work under its own synchronization context.</summary>
        public static bool IsMainThread => SynchronizationContext.Current == Application.SynchronizationContext;
    }

    /// <summary>The app versions launched on this phone, kept in the preferences.</summary>
    public static class VersionTracking
    {
        const string SharedName = "xamarinessentials.versiontracking";
        const string VersionsKey = "VersionTracking.Versions";
        static bool _firstLaunchForCurrentVersion;
        static string _previousVersion;

        public static void Track()
        {
            var versions = (Preferences.Get(VersionsKey, null, SharedName) ?? string.Empty)
                .Split('|', StringSplitOptions.RemoveEmptyEntries);
            _firstLaunchForCurrentVersion = Array.IndexOf(versions, AppInfo.VersionString) < 0;
            _previousVersion = versions.Length == 0 ? null
                : versions[versions.Length - 1] != AppInfo.VersionString ? versions[versions.Length - 1]
                : versions.Length > 1 ? versions[versions.Length - 2] : null;
            if (_firstLaunchForCurrentVersion)
            {
                Preferences.Set(VersionsKey, string.Join("|", versions) + "|" + AppInfo.VersionString, SharedName);
            }
        }

        public static bool IsFirstLaunchForCurrentVersion => _firstLaunchForCurrentVersion;

        public static string PreviousVersion => _previousVersion;
    }
}
