/*
 * Declares reads and updates of a user's app preferences: ignored views, preferred medications and
 * their color map, step and opt-in flags, Google Fit connection state, the blood-glucose unit and
 * target ranges, locale, and migration status. Updates return Task, while most reads return their
 * value directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using IdmUser = LANBEREX.Docstore.Models.IdmUser;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface IAppPreferencesService
    {
        Task<UserAppPreferences> Init();
        bool HasIgnoredView(string viewName);
        Task AddIgnoredView(string viewName);
        Task<List<string>> GetPreferredMedications();
        Task UpdatePreferredMedications(List<string> meds);
        Task<UserAppPreferences> GetAppPreferences();
        Task SetOptInEnabled(bool OptInEnabled);
        Task EnableSteps(bool StepsEnabled);
        /// <summary>
        /// Two overloads store the OidcClient results, one from an initial login and one from a
        /// token refresh.
        /// </summary>
        Task UpdateGoogleFitConfig(LoginResult result);
        Task UpdateGoogleFitConfig(RefreshTokenResult result);
        Task ClearGoogleFitConfig();
        Task UpdateGoogleFitSyncTime();
        Task UpdateGoogleFitConnection(bool isConnected);        
        bool AreStepsEnabled();
        bool IsFhirR4MigrationComplete();
        Task UpdateFhirR4MigrationStatus(bool isUpdated);
        Dictionary<string, int> GetPreferredMedicationsColorMap();
        UnitOfMeasure GetPreferredBgUnit();
        Task UpdatePreferredBgUnit(UnitOfMeasure unit);
        /// <summary>
        /// The unit parameter is optional and defaults to null.
        /// </summary>
        BDQuantity TargetBgRangeLow(UnitOfMeasure unit = null);
        /// <summary>
        /// isDefaultRequired is an extra flag here that defaults to false.
        /// </summary>
        BDQuantity TargetBgRangeHigh(UnitOfMeasure unit = null, bool isDefaultRequired = false);
        Task SetPreferredLocale(string locale); 
        string GetPreferredLocale();
        Task UpdateBgRange(BDQuantity low, BDQuantity high);
        List<BGTargetRange> GetBGTargetRanges();
        Task UpdateBGMigrationStatusAsync(BGMigrationStatus status);
        /// <summary>
        /// The interface declares this property as read-only; it is changed through
        /// UpdateBGMigrationStatusAsync.
        /// </summary>
        BGMigrationStatus BGMigrationStatus { get;}
    }
}
