// Stand-in for Xamarin.Essentials' Preferences on the Android stand-in: the values are kept, as on
// Android, in the app's shared preferences file "<package>.xamarinessentials".
using System;
using System.Globalization;
using Android.App;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static ISharedPreferences Store(string sharedName = null) =>
            Application.Context.GetSharedPreferences(sharedName ?? Application.Context.PackageName + ".xamarinessentials", FileCreationMode.Private);

        public static bool ContainsKey(string key) => Store().Contains(key);

        public static void Remove(string key) => Store().Edit().Remove(key).Apply();

        public static void Clear() => Store().Edit().Clear().Apply();

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, null);

        public static bool Get(string key, bool defaultValue) => Store().GetBoolean(key, defaultValue);

        public static int Get(string key, int defaultValue) => Store().GetInt(key, defaultValue);

        public static long Get(string key, long defaultValue) => Store().GetLong(key, defaultValue);

        public static float Get(string key, float defaultValue) => Store().GetFloat(key, defaultValue);

        /// <summary>Android has no double preference: it is kept as its invariant text.</summary>
        public static double Get(string key, double defaultValue)
        {
            var text = Store().GetString(key, null);
            return text == null ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>A date is kept as its binary form in a long.</summary>
        public static DateTime Get(string key, DateTime defaultValue) =>
            DateTime.FromBinary(Store().GetLong(key, defaultValue.ToBinary()));

        public static void Set(string key, string value) => Set(key, value, null);

        public static void Set(string key, bool value) => Store().Edit().PutBoolean(key, value).Apply();

        public static void Set(string key, int value) => Store().Edit().PutInt(key, value).Apply();

        public static void Set(string key, long value) => Store().Edit().PutLong(key, value).Apply();

        public static void Set(string key, float value) => Store().Edit().PutFloat(key, value).Apply();

        public static void Set(string key, double value) =>
            Store().Edit().PutString(key, value.ToString(CultureInfo.InvariantCulture)).Apply();

        public static void Set(string key, DateTime value) => Store().Edit().PutLong(key, value.ToBinary()).Apply();

        internal static string Get(string key, string defaultValue, string sharedName) => Store(sharedName).GetString(key, defaultValue);

        /// <summary>A null value removes the key, as in Xamarin.Essentials.</summary>
        internal static void Set(string key, string value, string sharedName)
        {
            var editor = Store(sharedName).Edit();
            (value == null ? editor.Remove(key) : editor.PutString(key, value)).Apply();
        }
    }
}
