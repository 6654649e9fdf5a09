/*
 * Sends single events straight to Amplitude, using an endpoint and API key read from app
 * configuration, then hands the same event to AnalyticsService for its own tracking. The Amplitude
 * user id is the device id when one is available, otherwise a generated id kept in local
 * preferences. Sending is best effort: a missing configuration, a non-200 reply or an exception
 * ends the send without reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.Analytics;
using LANBEREX.IDM.Mobile.Services.Net;

namespace LANBEREX.IDM.Mobile.Services.Analytics
{
    public class AmplitudeService : ServiceBase, IAmplitudeService
    {
        /// <summary>
        /// Preference key for the generated fallback user id; changing it makes the next read
        /// without a device id generate a new id.
        /// </summary>
        public string AmplitudeUserIdKey { get; set; } = "AmplitudeUserIdKey";

        public string AmplitudeUserId
        {
            get
            {
                var deviceId = SystemInfoService.GetDeviceId();
                if (!string.IsNullOrEmpty(deviceId))
                {
                    return deviceId;
                }

                // If we don't have ads or IDFA, generate our own and store it
                var uniqueId = LocalPreferences.Get(AmplitudeUserIdKey, "");
                // The first read without a device id creates a GUID and saves it, so later reads
                // return the same value.
                if (string.IsNullOrEmpty(uniqueId))
                {
                    uniqueId = Guid.NewGuid().ToString();
                    LocalPreferences.Set(AmplitudeUserIdKey, uniqueId);
                }

                return uniqueId;
            }
        }

        /// <summary>
        /// Save the given amplitude tracking entry.
        /// This should only be used for Amplitude POST.
        /// To track an internal/IDM event, use AnalyticsService.Track${Session|Event}.
        /// </summary>
        public async Task SaveAmplitudeEntry(string eventType, Dictionary<string, string> eventProperties = null,
                                             string idmUserId = "", bool shouldTrackAmplitudeEvent = true)
        {
            try
            {
                // The config entry is read on every call, so a changed value applies to the next
                // event.
                var result = ConfigBuilder.GetAppConfiguration().GetJson<ApiKeyUrl>("app-amplitude-url-key", null);
                // Without a configured URL and key nothing is posted, but returning here still
                // runs the finally block, so the event is still passed to AnalyticsService.
                if (result == null || string.IsNullOrEmpty(result.Url)
                    || string.IsNullOrEmpty(result.Key))
                {
                    return;
                }

                var endpoint = result.Url;
                var apikey = result.Key;

                var request = new AmplitudeRequest();
                request.ApiKey = apikey;

                // Each request carries exactly this one event, with device details read fresh from
                // SystemInfoService.
                var message = new AmplitudeEventLogEntry
                {
                    EventType = eventType,
                    UserId = AmplitudeUserId,
                    EventProperties = eventProperties,
                    Id = Guid.NewGuid().ToString(),
                    AppVersion = SystemInfoService.GetApplicationVersion(),
                    DeviceBrand = SystemInfoService.GetDeviceBrand(),
                    DeviceModel = SystemInfoService.GetDeviceModel(),
                    DeviceManufacturer = SystemInfoService.GetDeviceManufacturer(),
                    OsName = SystemInfoService.GetOsName(),
                    OsVersion = SystemInfoService.GetOsVersion(),
                    Platform = SystemInfoService.GetOsName(),
                    DeviceId = SystemInfoService.GetDeviceId(),
                    Region = ConfigBuilder.SelectedCountry,
                };
                // Region and User ID are added as user properties only when non-empty.
                if (!string.IsNullOrEmpty(ConfigBuilder.SelectedCountry))
                {
                    message.UserProperties.Add("Region", ConfigBuilder.SelectedCountry);
                }

                if (!string.IsNullOrEmpty(idmUserId))
                {
                    message.UserProperties.Add("User ID", idmUserId);
                }

                request.Events = new List<AmplitudeEventLogEntry> { message };

                var response = await RestService.Post<AmplitudeResponse>(endpoint, request, RestOptions.IgnoreFailure);
                // A non-200 code is only logged; the caller sees no failure.
                if (response.Code != 200)
                {
                    LogWarning("Unable to save the event to Amplitude");
                }
            }
            catch (Exception exception)
            {
                LogWarning($"Unable to save the event to Amplitude", exception);
            }
            finally
            {
                // Ensure the event is tracked regardless of the Amplitude_API response.
                if (shouldTrackAmplitudeEvent)
                {
                    AnalyticsService.TrackEventInBackground(eventType, eventProperties);
                }
            }
        }
    }
}
