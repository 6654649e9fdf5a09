/*
 * Reads and writes typed values in the app's default shared preferences. Each call fetches the
 * preferences again. Writes are applied in memory at once and written to disk in the background. A
 * key has to be read with the type it was written with. Doubles and dates are stored as strings,
 * so their getters parse text.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Preferences;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Mobile.Services.SystemService
{
    /// <summary>
    /// Preferences in the app's default shared preferences file; doubles and dates are kept as
    /// invariant text.
    /// </summary>
    public class LocalPreferences : ILocalPreferences
    {
        private static ISharedPreferences Prefs => PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        public bool Get(string key, bool defaultValue) => Prefs.GetBoolean(key, defaultValue);

        public string Get(string key, string defaultValue) => Prefs.GetString(key, defaultValue);

        public int Get(string key, int defaultValue) => Prefs.GetInt(key, defaultValue);

        public long Get(string key, long defaultValue) => Prefs.GetLong(key, defaultValue);

        public double Get(string key, double defaultValue)
        {
            var text = Prefs.GetString(key, null);
            // Parsing throws when the key holds text that is not an invariant number, for example
            // a value written with Set(string).
            return text == null ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        public float Get(string key, float defaultValue) => Prefs.GetFloat(key, defaultValue);

        public DateTimeOffset? Get(string key, DateTimeOffset? defaultValue)
        {
            var text = Prefs.GetString(key, null);
            // RoundtripKind together with the "o" format used by Set keeps the offset, so the same
            // instant and offset come back.
            return text == null ? defaultValue : DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// Apply updates the in-memory preferences before returning, so a Get right after sees the
        /// new value even though the disk write finishes later.
        /// </summary>
        public void Set(string key, bool value) => Prefs.Edit().PutBoolean(key, value).Apply();

        public void Set(string key, string value) => Prefs.Edit().PutString(key, value).Apply();

        public void Set(string key, int value) => Prefs.Edit().PutInt(key, value).Apply();

        public void Set(string key, long value) => Prefs.Edit().PutLong(key, value).Apply();

        /// <summary>
        /// The "R" format writes every digit needed, so parsing the text gives back exactly the
        /// same double.
        /// </summary>
        public void Set(string key, double value) => Prefs.Edit().PutString(key, value.ToString("R", CultureInfo.InvariantCulture)).Apply();

        public void Set(string key, float value) => Prefs.Edit().PutFloat(key, value).Apply();

        public void Set(string key, DateTimeOffset value) => Prefs.Edit().PutString(key, value.ToString("o", CultureInfo.InvariantCulture)).Apply();

        public void Remove(string key) => Prefs.Edit().Remove(key).Apply();
    }
}
