/*
 * Answers feature-flag lookups from two in-memory dictionaries, checking the flag table first,
 * then the caller's fallback, then registered defaults. Identify and SetOfflineMode do no work.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services.Auth;

namespace LANBEREX.Common.Mobile.Services.Auth
{
    public class FakeFeatureFlagService : IFeatureFlagService
    {
        private Dictionary<string, object> _flags = new Dictionary<string, object>();
        private Dictionary<string, object> _defaults = new Dictionary<string, object>();

        public FakeFeatureFlagService()
        {
        }

        public T GetValue<T>(string key, T defaultValue = default)
        {
            if (_flags.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            // A fallback equal to default(T), such as 0 for int or false for bool, counts as not
            // given, so GetValue<int>("x", 0) falls through to the value registered by
            // SetDefaultValue.
            if (!object.Equals(defaultValue, default(T)))
            {
                return defaultValue;
            }
            return _defaults.TryGetValue(key, out var defaultVal) ? (T)defaultVal : default;
        }

        public Task Identify(string userId, string environment, string country)
        {
            return Task.CompletedTask;
        }

        public void SetDefaultValue<T>(string key, T defaultValue)
        {
            // Registering the same key again replaces the earlier default.
            if (_defaults.ContainsKey(key))
                _defaults[key] = defaultValue;
            else
                _defaults.Add(key, defaultValue);
        }

        public void SetOfflineMode(bool isOffline)
        {
        }
    }
}
