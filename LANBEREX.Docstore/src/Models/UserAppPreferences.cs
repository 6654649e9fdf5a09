/*
 * Holds one user's app settings as a single JSON document. The settings cover display, sound and
 * time-zone choices, blood-glucose units and targets, dosing limits, patch reminders, fit-service
 * tokens and migration flags. Its ID is built by CreateId from the user's ID, so the same user
 * always maps to the same ID. The IdmUser constructor sets Id, UserId and SubjectId together so
 * they agree. Each property is saved under the key in its JsonProperty attribute, and properties
 * left unset keep the defaults given here.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    public class UserAppPreferences : DocBaseModel
    {
        public const string IdPrefix = "uap";

        /// <summary>
        /// Delegates to the string overload with user.Id. A null user is rejected here. A user
        /// whose Id is null is rejected by the string overload, with the parameter name userId.
        /// </summary>
        public static string CreateId(IdmUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return CreateId(user.Id);
        }

        /// <summary>
        /// Joins the prefix and the user ID with two dots, so userId "42" gives "uap..42".
        /// </summary>
        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            return $"{IdPrefix}..{userId}";
        }

        public UserAppPreferences()
        {
        }

        /// <summary>
        /// CreateId runs first and throws for a null user, so the later null-conditional reads only
        /// see a non-null user. SubjectId is copied from UserId, so both hold the user's ID.
        /// </summary>
        public UserAppPreferences(IdmUser user)
        {
            Id = CreateId(user);
            UserId = user?.Id;
            SubjectId = UserId;
        }

        /// <summary>
        /// For derived types that already have an ID of any type. Its ToString result becomes Id,
        /// and a null id leaves Id null.
        /// </summary>
        protected UserAppPreferences(object id)
        {
            Id = id?.ToString();
        }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("ignoredViews")]
        public List<string> IgnoredViews { get; set; }

        [JsonProperty("preferredMedications")]
        public List<string> PreferredMedications { get; set; }

        [JsonProperty("optInEnabled")]
        public bool OptInEnabled { get; set; }

        [JsonProperty("stepsEnabled")]
        public bool StepsEnabled { get; set; }

        /// <summary>
        /// The defaults on this and the next few properties apply to new instances and to stored
        /// documents that lack the key.
        /// </summary>
        [JsonProperty("healthKitEnabled")]
        public bool HealthKitEnabled { get; set; } = true;

        /// <summary>
        /// The JSON key differs from the property name. Renaming the property keeps existing
        /// documents readable, but changing the key string does not.
        /// </summary>
        [JsonProperty("cbLogSinkMinLevel")]
        public LogLevel CouchbaseLogSinkMinLevel { get; set; } = LogLevel.Error;

        [JsonProperty("lowReservoirLevel")]
        public decimal LowReservoirLevel { get; set; } = 75M;

        [JsonProperty("medicationColorMap")]
        public Dictionary<string, int> MedicationColorMap { get; set; }

        [JsonProperty("bgUnit")]
        public string BloodGlucoseUnit { get; set; }

        /// <summary>
        /// Starts as an empty list, while the other list and dictionary properties stay null until
        /// assigned.
        /// </summary>
        [JsonProperty("bgTargetRanges")]
        public List<BGTargetRange> BGTargetRanges { get; set; } = new List<BGTargetRange>();

        [JsonProperty("targetBgLow")]
        public BDQuantity TargetBgLow { get; set; }

        [JsonProperty("targetBgHigh")]
        public BDQuantity TargetBgHigh { get; set; }

        [JsonProperty("maxBolusDose")]
        public decimal MaxBolusDose { get; set; }

        [JsonProperty("patchExpirationReminder")]
        public double PatchExpirationReminder { get; set; }

        [JsonProperty("selectedLocale")]
        public string SelectedLocaleCode { get; set; }

        [JsonProperty("selectedLanguage")]
        public string SelectedLanguage { get; set; }

        [JsonProperty("googlefitAccessTokenTimeStamp")]
        public DateTimeOffset GooglefitAccessTokenTimeStamp { get; set; }

        [JsonProperty("googlefitAccessToken")]
        public string GoogleFitAccessToken { get; set; }

        [JsonProperty("googlefitRefreshToken")]
        public string GoogleFitRefreshToken { get; set; }

        [JsonProperty("googlefitExpiry")]
        public DateTimeOffset GoogleFitExpiry { get; set; }

        [JsonProperty("isGoogleFitConnected")]
        public bool IsGoogleFitConnected { get; set; }

        [JsonProperty("googleFitDataSyncTimestamp")]
        public DateTimeOffset GoogleFitDataSyncTimestamp { get; set; }

        [JsonProperty("maxBasalUnitsPerHour")]
        public decimal? MaxBasalUnitsPerHour { get; set; }

        [JsonProperty("bgMigrationStatus")]
        public BGMigrationStatus BGMigrationStatus { get; set; }

        [JsonProperty("BrightnessLevelPreference")]
        public int BrightnessLevelPreference { get; set; }

        [JsonProperty("VolumeLevelPreference")]
        public int VolumeLevelPreference { get; set; }

        [JsonProperty("VibrationPreference")]
        public bool VibrationPreference { get; set; }

        [JsonProperty("MutePreference")]
        public bool MutePreference { get; set; }

        /// <summary>
        /// Read and written only under the key TimeZonePreferenceV2. A document holding a time zone
        /// under any other key leaves this property unset.
        /// </summary>
        [JsonProperty("TimeZonePreferenceV2")]
        public TimeZoneInfo TimeZonePreference { get; set; }

        [JsonProperty("TimeZoneRegionPreference")]
        public string TimeZoneRegionPreference { get; set; }

        [JsonProperty("TimeFormatPreference")]
        public int TimeFormatPreference { get; set; }

        [JsonProperty("TAndCAcceptancePreference")]
        public bool TAndCAcceptancePreference { get; set; }

        [JsonProperty("TAndCVersionPreference")]
        public string TAndCVersionPreference { get; set; }

        [JsonProperty("DaylightSavingsPreference")]
        public bool DaylightSavingsPreference { get; set; }

        [JsonProperty("isFhirR4MigrationComplete")]
        public bool IsFhirR4MigrationComplete { get; set; }

        [JsonProperty("WcPreferencesInitialized")]
        public bool WcPreferencesInitialized { get; set; }

        [JsonProperty("LastDeliveredInsulinReport")]
        public double LastDeliveredInsulinReport { get; set; }

        [JsonProperty("PatchAutoOffTogglePreference")]
        public bool PatchAutoOffTogglePreference { get; set; }

        [JsonProperty("PatchAutoOffHoursPreference")]
        public int PatchAutoOffHoursPreference { get; set; }
    }
}
