/*
 * Forwards every typed get, set and remove call, with the same key, to the Xamarin.Essentials
 * Preferences store. A get returns the supplied default when the key is absent.
 */
using Xamarin.Essentials;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BleUserPreferences : IBleUserPreferences
    {
        public bool GetBoolean(string key, bool defaultValue = false)
        {
            return Preferences.Get(key, defaultValue);
        }

        /// <summary>
        /// The default is reduced to its DateTime part, so its offset plays no part in the returned
        /// value.
        /// </summary>
        public System.DateTime GetDateTime(string key, System.DateTimeOffset defaultValue)
        {

            var defaultDateTime = defaultValue.DateTime;

            return Preferences.Get(key, defaultDateTime);
        }

        public double GetDouble(string key, double defaultValue = 0)
        {
            return Preferences.Get(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue = 0)
        {
            return Preferences.Get(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return Preferences.Get(key, defaultValue);
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            return Preferences.Get(key, defaultValue);
        }

        public string GetString(string key, string defaultValue = "")
        {
            return Preferences.Get(key, defaultValue);
        }

        public bool KeyExists(string key)
        {
            return Preferences.ContainsKey(key);
        }

        /// <summary>
        /// This clears the whole default Preferences store, including keys that other code set
        /// without going through this class.
        /// </summary>
        public void RemoveAll()
        {
            Preferences.Clear();
        }

        public void RemoveObject(string key)
        {
            Preferences.Remove(key);
        }

        public void SetBoolean(string key, bool value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// Only value.DateTime is stored, so the offset is lost. For example, 10:00 at +02:00 is
        /// read back as a plain 10:00, the same as 10:00 at +05:00.
        /// </summary>
        public void SetDateTime(string key, System.DateTimeOffset value)
        {
            var dateTime = value.DateTime;

            Preferences.Set(key, dateTime);
        }

        public void SetDouble(string key, double value)
        {
            Preferences.Set(key, value);
        }

        public void SetFloat(string key, float value)
        {
            Preferences.Set(key, value);
        }

        public void SetInt(string key, int value)
        {
            Preferences.Set(key, value);
        }

        public void SetLong(string key, long value)
        {
            Preferences.Set(key, value);
        }

        public void SetString(string key, string value)
        {
            Preferences.Set(key, value);
        }
    }
}
