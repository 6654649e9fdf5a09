// Stand-in for Mono.Android's package information and send intents: the app's package is the
// assembly of its Application class (versionName and versionCode from that assembly's version; its
// label the launcher activity's, as the manifest here names none for the application, else the
// package name); the intents that send a file or mail to another app, and the chooser around them.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    public abstract partial class Context
    {
        public ApplicationInfo ApplicationInfo => new ApplicationInfo(ApplicationContext);
    }

    public partial class Intent : Android.OS.IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        /// <summary>The MIME type of the data sent.</summary>
        public string Type { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>The system's app chooser, showing the title, for the intent.</summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 128
    }

    public partial class PackageManager
    {
        /// <summary>The app's package, the one installed here.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var context = Application.Context;
            if (packageName != context.PackageName)
                throw new NameNotFoundException(packageName);
            var version = context.GetType().Assembly.GetName().Version;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", version.Major, version.Minor, Math.Max(0, version.Build)),
                LongVersionCode = Math.Max(0, version.Revision)
            };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public sealed class ApplicationInfo : Java.Lang.Object
    {
        readonly Context _context;

        internal ApplicationInfo(Context context)
        {
            _context = context;
        }

        public string LoadLabel(PackageManager pm) =>
            _context.GetType().Assembly.GetTypes()
                .Select(t => t.GetCustomAttribute<ActivityAttribute>())
                .FirstOrDefault(a => a != null && a.MainLauncher)?.Label ?? _context.PackageName;
    }
}
