/*
 * Routes fitness-tracker operations for a platform type to the Google Fit service, the only
 * platform these switches handle; other types do nothing or yield false. Availability and
 * registration come from the "appconfiguration-fitness-trackers" JSON configuration:
 * RegisterAndSyncTrackers walks its categories, and AddType parses each name into a platform type,
 * adds it on Android and syncs it when connected and the feature flag is on. IsAvailable,
 * IsConnected and RegisterAndSyncTrackers catch and log exceptions; the other public methods let
 * them propagate.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Utilities;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using Xamarin.Essentials;

namespace Pelnoro.Services
{
    /// <summary>
    /// Healths the service.
    /// </summary>
    public class HealthMonitorService : ServiceBase, IHealthMonitorService
    {
        private readonly IGoogleFitService _googleFitService;

        /// <summary>
        /// Initializes a new instance of the <see cref="HealthMonitorService" /> class.
        /// </summary>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="googleFitService">The google fit service</param>
        public HealthMonitorService(IErrorHandler errorHandler, IGoogleFitService googleFitService) : base(errorHandler)
        {
            _googleFitService = googleFitService;
        }

        /// <inheritdoc />
        public bool IsAvailable(HealthPlatformDevice.PlatformType platformType)
        {
            try
            {
                EnumExtensions.GetEnumMemberAttrValue(platformType);
                var platformAppConfiguration = ConfigBuilder.GetAppConfiguration().GetJson<FitnessTrackerOptions>("appconfiguration-fitness-trackers", null);
                // Available means some category Name equals the platform type's enum member
                // attribute value, compared case-sensitively; a null configuration or Category
                // throws, which is logged and gives false.
                return platformAppConfiguration.Category.FirstOrDefault(x => x.Name.Equals(EnumExtensions.GetEnumMemberAttrValue(platformType))) != null;
            }
            catch (Exception exp)
            {
                errorHandler.LogError(this, $"Error Processing FitnessTracker.IsAvailable{platformType}", exp);
            }
            return false;
        }

        /// <inheritdoc />
        public async Task<bool> IsConnected(HealthPlatformDevice.PlatformType platformType)
        {
            var connected = false;
            try
            {
                switch (platformType)
                {
                    case HealthPlatformDevice.PlatformType.GoogleFit:
                        // Only GoogleFit returns the service's answer; other types, and any
                        // exception, leave the result false.
                        return await _googleFitService.IsConnected();
                }
            }
            catch (Exception exp)
            {
                LogError("Error getting IsConnection status", exp);
            }
            return connected;
        }

        /// <inheritdoc />
        public async Task RegisterAndSyncTrackers()
        {
            try
            {
                var platformAppConfiguration = ConfigBuilder.GetAppConfiguration().GetJson<FitnessTrackerOptions>("appconfiguration-fitness-trackers", null);
                var category = platformAppConfiguration.Category;
                // Categories are added one at a time in order; because the catch is outside the
                // loop, an exception in one category stops the ones after it.
                foreach (var c in category)
                {
                    await AddType(c.Name);
                }
            }
            catch (Exception exp)
            {
                errorHandler.LogError(this, "Error Processing FitnessTracker.RegisterTrackers ", exp);
            }
        }

        private async Task AddType(string type)
        {
            // Names that don't parse as a PlatformType are skipped silently.
            if (!EnumExtensions.TryGetEnum(type, out HealthPlatformDevice.PlatformType platformType))
            {
                return;
            }

            switch (platformType)
            {
                case HealthPlatformDevice.PlatformType.GoogleFit:
                    // Google Fit is registered only on Android; elsewhere the category is ignored.
                    if (DeviceInfo.Platform != DevicePlatform.Android)
                    {
                        return;
                    }
                    await _googleFitService.Add();
                    // Sync runs only after Add, when the connection check succeeds and the Google
                    // Fit feature flag is on; since IsConnected turns errors into false, a failed
                    // check skips sync instead of throwing.
                    if (await IsConnected(HealthPlatformDevice.PlatformType.GoogleFit) && FeatureEnabledService.IsGoogleFitEnabled())
                    {
                        await _googleFitService.SyncData();
                    }
                    break;
            }
        }

        /// <inheritdoc />
        public void Remove(HealthPlatformDevice.PlatformType platformType)
        {
            // Types other than GoogleFit are ignored.
            switch (platformType)
            {
                case HealthPlatformDevice.PlatformType.GoogleFit:
                    _googleFitService.Remove();
                    break;
            }
        }

        /// <summary>
        /// Logins the user.
        /// </summary>
        /// <param name="platformType">Type of the platform.</param>
        private async Task LoginUser(HealthPlatformDevice.PlatformType platformType)
        {
            // As in the other switches, only GoogleFit does anything; other platform types
            // complete without a call.
            switch (platformType)
            {
                case HealthPlatformDevice.PlatformType.GoogleFit:
                    await _googleFitService.LoginUser();
                    break;
            }
        }

        /// <summary>
        /// Logs out asynchronous.
        /// </summary>
        /// <param name="platformType">Type of the platform.</param>
        private async Task LogOutAsync(HealthPlatformDevice.PlatformType platformType)
        {
            switch (platformType)
            {
                case HealthPlatformDevice.PlatformType.GoogleFit:
                    await _googleFitService.LogOutAsync();
                    break;
            }
        }

        /// <summary>
        /// Refreshes the access token.
        /// </summary>
        /// <param name="platformType">Type of the platform.</param>
        /// <returns>Whether the access token was refreshed.</returns>
        public async Task<bool> RefreshAccessToken(HealthPlatformDevice.PlatformType platformType)
        {
            var accessTokenRefreshed = false;
            switch (platformType)
            {
                case HealthPlatformDevice.PlatformType.GoogleFit:
                    // Exceptions from the refresh are not caught here and reach the caller; types
                    // other than GoogleFit return false.
                    accessTokenRefreshed = await _googleFitService.RefreshAccessToken();
                    break;
            }
            return accessTokenRefreshed;
        }
    }
}
