using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Interface for handling user preferences. Equivelant of a Platform NSUserDefaults on iOS or SharePreferences on Android
    /// </summary>
    public interface IBleUserPreferences
    {
        /// <summary>
        /// Sets a Bool-value using a passed in key
        /// </summary>
        void SetBoolean(string key, bool value);

        /// <summary>
        /// Gets a bool value using the passed in key, and returns the default value, if not found
        /// </summary>
        bool GetBoolean(string key, bool defaultValue = false);

        /// <summary>
        /// Sets a double value using a passed in key
        /// </summary>
        void SetDouble(string key, double value);

        /// <summary>
        /// Gets a double value using the passed in key, and returns the default value, if not found
        /// </summary>
        double GetDouble(string key, double defaultValue = 0.0);

        /// <summary>
        /// Sets a int value using a passed in key
        /// </summary>
        void SetInt(string key, int value);

        /// <summary>
        /// Gets a int value using the passed in key, and returns the default value, if not found
        /// </summary>
        int GetInt(string key, int defaultValue = 0);

        /// <summary>
        /// Sets a float value using a passed in key
        /// </summary>
        void SetFloat(string key, float value);

        /// <summary>
        /// Gets a float value using the passed in key, and returns the default value, if not found
        /// </summary>
        float GetFloat(string key, float defaultValue = 0F);

        /// <summary>
        /// Sets a long value using a passed in key
        /// </summary>
        void SetLong(string key, long value);

        /// <summary>
        /// Gets a long value using the passed in key, and returns the default value, if not found
        /// </summary>
        long GetLong(string key, long defaultValue = 0);

        /// <summary>
        /// Sets a string value using a passed in key
        /// </summary>
        void SetString(string key, string value);

        /// <summary>
        /// Gets a string value using the passed in key, and returns the default value, if not found
        /// </summary>
        string GetString(string key, string defaultValue = "");

        /// <summary>
        /// Sets a DateTimeOffset value using a passed in key
        /// </summary>
        void SetDateTime(string key, DateTimeOffset value);

        /// <summary>
        /// Gets a DateTimeOffset value using a passed in key, and returns the default value, if not found
        /// </summary>
        DateTime GetDateTime(string key, DateTimeOffset defaultValue);

        /// <summary>
        /// Checks if a specific key exists in the container
        /// </summary>
        bool KeyExists(string key);

        /// <summary>
        /// Remove a specific value from the container using the passed in key
        /// </summary>
        void RemoveObject(string key);

        /// <summary>
        /// Empty the contents of the container
        /// </summary>
        void RemoveAll();
    }
}
