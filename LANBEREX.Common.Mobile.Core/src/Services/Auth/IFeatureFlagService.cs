/*
 * Declares a feature flag contract that identifies a user by environment and country, reads typed
 * flag values with fallback defaults, registers defaults and toggles offline mode.
 */
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
    public interface IFeatureFlagService
    {
        Task Identify(string userId, string environment, string country);
        T GetValue<T>(string key, T defaultValue = default);
        void SetDefaultValue<T>(string key, T defaultValue);
        void SetOfflineMode(bool isOffline);
    }
}
