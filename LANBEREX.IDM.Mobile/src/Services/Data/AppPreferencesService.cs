/*
 * Keeps one user's app preferences document in memory and saves changes to it through Repo.
 * DoGetAppPreferences is the one loading path: it returns the cached copy, or else reads the
 * stored document, or else builds a new one from the user record and saves it in the background.
 * The async update methods take the base lock, fetch through DoGetAppPreferences, edit that shared
 * cached instance, save it, and release the lock in finally. Most read methods skip the lock and
 * rely on the cache. Blood glucose unit and target range reads fall back from stored values to app
 * configuration to fixed defaults, then convert to the preferred unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class AppPreferencesService : ServiceBase, IAppPreferencesService
    {
        /// <summary>
        /// The single in-memory copy of the preferences document. Every reader and writer goes
        /// through this field, so a change made by one method is seen by the next without a reload.
        /// It is filled on first access and is replaced only on a forced refresh or while it is
        /// still null.
        /// </summary>
        UserAppPreferences _cachedPrefs;
        public AppPreferencesService(IErrorHandler errorHandler) : base(errorHandler) { }

        public async Task AddIgnoredView(string viewName)
        {
            // The lock is taken before the fetch so that the read, the duplicate check and the
            // save happen as one step. The early return for a name already in the list still
            // passes through finally and releases the lock.
            await base.Lock();
            var prefs = DoGetAppPreferences();
            try
            {
                if (prefs is not null)
                {
                    // A document with no list yet gets an empty one here, so the first ignored
                    // view can be stored.
                    prefs.IgnoredViews ??= new();
                    if(prefs.IgnoredViews.Contains(viewName))
                        return;
                    prefs.IgnoredViews.Add(viewName);
                    await Repo.SaveAsync(prefs);
                }
            }
            catch (Exception ex)
            {
                LogError($"Error adding ignored view {viewName}", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public bool HasIgnoredView(string viewName)
        {
            // Reads without the lock and depends on DoGetAppPreferences returning the cached
            // document. On first use this may create the document, as any other reader would.
            var prefs = DoGetAppPreferences();
            if(prefs is null || prefs.IgnoredViews is null)
                return false; 
            return prefs.IgnoredViews.Contains(viewName);
        }

        bool IsInitialized
        {
            get { return _cachedPrefs is not null; }
        }
        /// <summary>
        /// Completes at once with null and leaves the cache untouched; loading happens lazily
        /// through GetAppPreferences or DoGetAppPreferences.
        /// </summary>
        public Task<UserAppPreferences> Init()
        {
            return Task.FromResult<UserAppPreferences>(null);
        }

        /// <summary>
        /// Returns the prefs doc from CB Mobile
        /// We are suppoed to have only one of this per user
        /// </summary>
        public async Task<UserAppPreferences> GetAppPreferences()
        {
            // Once the cache is filled, this fast path returns it without the lock. Only calls
            // made while the cache is empty wait for the lock.
            if (IsInitialized)
                return _cachedPrefs;
            await base.Lock();
            try
            {
                _cachedPrefs = DoGetAppPreferences();
            }
            catch (Exception ex)
            {
                LogError("Error getting AppPreferences", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
            return _cachedPrefs;
        }

        /// <summary>
        /// With forceRefresh false, a filled cache is returned as is. With forceRefresh true, the
        /// repository is read again and its result replaces the cache. Errors are logged as a
        /// warning and turned into a null result instead of being thrown.
        /// </summary>
        UserAppPreferences DoGetAppPreferences(bool forceRefresh = false)
        {
            //unfortunately this call needs to be made continuously in app
            //so for performance which will unmask a bigger problem of app deadlock as
            //new locked calls are being made under same lokcing context we need locks rarely.

            try
            {
                if (_cachedPrefs is not null)
                {
                    if (!forceRefresh)
                        return _cachedPrefs;
                }

                // Takes the first stored preferences document, if there is one. A null result from
                // the repository also ends up as null here.
                _cachedPrefs = Repo.GetAllDocumentsOfType<UserAppPreferences>(1)?.FirstOrDefault();
                //Ideally we have to to a init/fetch in SplashScreenVm and return a boolean from InitApp
                //If prefs are null navigate to skip Tutorial and if prefs are not null
                //navigate to homepage or tutorial accordingly. But due to time constraints,
                //we have tso use workaround
                if (_cachedPrefs is null)
                {
                    // With no stored preferences, a new document is built from the stored user
                    // record. If there is no user record either, null is returned and callers fall
                    // back to their own defaults.
                    var user = Repo.GetAllDocumentsOfType<IdmUser>(1)?.FirstOrDefault();
                    //For some reason none of the bizlogic flows (set unit, set bg range etc) create an
                    //app preffs document resulting in returning null because at app start we never initalize
                    //the app preffs, we only attempt to obtain those at the initial page - now all is well even
                    //if the app preffs is null so the
                    //GetPreferredBgUnit will return a default value
                    if (user is not null)
                    {
                        _cachedPrefs = new UserAppPreferences(user);
                        // Patient-controlled users get the Debug minimum log level on the new
                        // document before it is saved.
                        if (user.UserType == IdmUser.IdmUserType.PatientCotrolled)
                            _cachedPrefs.CouchbaseLogSinkMinLevel = Microsoft.Extensions.Logging.LogLevel.Debug;
                        // The save is started but not awaited, so the new document is cached and
                        // returned at once while the write runs separately. A failure only shows
                        // up through the logging continuation.
                        SafeCreate(_cachedPrefs).ContinueWithExceptionLogging("Error creating user");
                    }
                }
                return _cachedPrefs;
            }
            catch (Exception ex)
            {
                LogWarning("Unable to fetch the UserAppPreferences doc", ex);
                return null;
            }
        }

        /// <summary>
        /// Takes the lock for the duration of a single save. The lock is released in finally
        /// whether or not the save throws.
        /// </summary>
        protected async Task SafeCreate(UserAppPreferences prefs)
        {
            try
            {
                //To avoid deadlock and recursion we need the locking to be
                //done at method level and lot at base.StoreConfig + base.FetchConfig level
                await base.Lock();
                // Writes the cached document. When called from DoGetAppPreferences, the argument
                // is that same instance.
                var result = await Repo.SaveAsync(_cachedPrefs);
            }
            catch (Exception ex)
            {
                Logging.Error("Error", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task UpdatePreferredMedications(List<string> meds)
        {
            await base.Lock();
            try
            {
                var appPreferences = DoGetAppPreferences();
                if (appPreferences is not null)
                {
                    // The list is replaced, not merged. The color map is then rebuilt in memory
                    // with save set to false, so the single SaveAsync below writes both the list
                    // and the map together.
                    appPreferences.PreferredMedications = meds;
                    UpdatePreferedMedicationsColorMap(appPreferences, false);
                    await Repo.SaveAsync(appPreferences);
                }
            }
            catch (Exception ex)
            {
                LogError("Error adding updating medication list", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task<List<string>> GetPreferredMedications()
        {
            // Starts as an empty list so that an exception still yields a non-null, empty result.
            List<string> result = new List<string>();
            await base.Lock();
            try
            {
                var up = DoGetAppPreferences();
                // A document with no list goes through the color-map update with save set to true.
                // That update returns early on a null list, so result falls back to an empty list.
                if(up.PreferredMedications == null)
                {
                    //migrate
                    UpdatePreferedMedicationsColorMap(up, true);
                }
                if (up is not null)
                    result = up.PreferredMedications ?? new List<string>();
            }
            catch (Exception ex)
            {
                LogError("Error getting preferred medications", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
            return result;
        }

        public async Task SetOptInEnabled(bool optInEnabled)
        {
            await base.Lock();
            try
            {
                var prefs = DoGetAppPreferences();
                // There is no null check here: with no document the dereference throws, the error
                // is logged and nothing is saved.
                prefs.OptInEnabled = optInEnabled;
                await Repo.SaveAsync(prefs);
            }
            catch (Exception ex)
            {
                LogError("Error updating preference option status", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task EnableSteps(bool StepsEnabled)
        {
            await base.Lock();
            try
            {
                var prefs = DoGetAppPreferences();
                prefs.StepsEnabled = StepsEnabled;
                await Repo.SaveAsync(prefs);
            }
            catch (Exception ex)
            {
                LogError("Error enabling steps status", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public bool AreStepsEnabled()
        {
            bool result = false;
            try
            {
                // When the cached path yields null, this falls back to a direct repository read.
                // If both are null the dereference throws and the catch leaves result false.
                result = (DoGetAppPreferences() ?? Repo.GetAllDocumentsOfType<UserAppPreferences>(int.MaxValue).
                    FirstOrDefault()).StepsEnabled;
            }
            catch (Exception ex)
            {
                LogError("Error getting steps status", ex);
            }
            return result;
        }
        /// <summary>
        /// The mapping goes as following
        /// The document that underlies IStorageService has to accomodate the
        /// fact that we need to be able to provide a
        /// medication colr mapping - it is important to for us to perform map lookup
        ///  instead of running a loop.
        /// The way to tackle this is to update the prefernce document that stores
        /// the preferred medications per user to contain the respective index in the
        /// mHealthApplication.PrefferedMedications. This way when a lookup is made I can
        /// afford a map lookup vs running a bunch of conditions
        /// Since we have to anyway sync the index map with the actual prefs we need to update
        /// the index every time any change is made to the prefs.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> GetPreferredMedicationsColorMap()
        {
            Dictionary<string, int> colorMap;
            var prefs = DoGetAppPreferences();
            // A fresh map is built on every call. The MedicationColorMap stored on the document is
            // not read.
            if (prefs == null || prefs.PreferredMedications == null)
                return new Dictionary<string, int>();
            colorMap = new Dictionary<string, int>();
            // Each medication gets its list position modulo 4, so colors repeat every four
            // entries: for [A, B, C, D, E] the map is A=0, B=1, C=2, D=3, E=0. A name listed twice
            // keeps the index of its last position, so [A, B, A] gives A=2.
            for (int i = 0; i < prefs.PreferredMedications.Count(); i++)
            {
                colorMap[prefs.PreferredMedications[i]] = i % 4;
            }
            return colorMap;
        }
        public void UpdatePreferedMedicationsColorMap(UserAppPreferences appPreferences, bool save)
        {
            if (Logging.Assert(appPreferences != null, "appPreferences was null"))
                return;
            if (appPreferences.PreferredMedications == null)
                return;
            // The stored map is reused and only written over, so a medication removed from the
            // list keeps its old entry. For example, a stored map {X=1} with list [A] becomes
            // {X=1, A=0}.
            var colorMap = appPreferences.MedicationColorMap;
            if (colorMap == null)
                colorMap = new Dictionary<string, int>();
            for (int i = 0;
                i < appPreferences?.PreferredMedications?.Count();
                i++)
            {
                colorMap[appPreferences.PreferredMedications[i]] = i % 4;
            }
            appPreferences.MedicationColorMap = colorMap;
            // Repo.Save is called without awaiting its result. UpdatePreferredMedications passes
            // false here and saves the document itself.
            if (save)
                Repo.Save(appPreferences);//No need to await

        }

        public UnitOfMeasure GetPreferredBgUnit()
        {
            //As we are reading from migrated user preferences, no need to look for config file
            try
            {
                UnitOfMeasure unit = null;
                // Resolution order is the stored unit key, then DefaultBGUnit from the
                // blood-glucose-range app configuration, then milligrams per deciliter. If
                // UnitOfMeasure.GetUnit returns null, or anything throws, the result is also
                // milligrams per deciliter.
                var s = DoGetAppPreferences()?.BloodGlucoseUnit ??
                      ConfigBuilder.GetAppConfiguration().GetJson<BgRangeOptions>("blood-glucose-range",
                          null)?.DefaultBGUnit;
                if (s != null)
                    unit = UnitOfMeasure.GetUnit(s);
                return unit ?? UnitOfMeasure.MilligramsPerDeciliter;
            }
            catch (Exception ex)
            {
                return UnitOfMeasure.MilligramsPerDeciliter;
            }
        }
        
        public async Task UpdatePreferredBgUnit(UnitOfMeasure unit)
        {
            await base.Lock();
            try
            {
                // Keys are compared with the default ordinal, case-sensitive String.Equals, so an
                // unchanged unit skips the save. A null unit or a missing document throws inside
                // the try and is logged.
                string key = unit.ToKey();
                UserAppPreferences doc = DoGetAppPreferences();
                if (String.Equals(key,doc.BloodGlucoseUnit))
                    return;
                doc.BloodGlucoseUnit = key;
                await Repo.SaveAsync(doc);
            }
            catch (Exception ex)
            {
                LogError("Failed to save BG unit prefs", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public BDQuantity TargetBgRangeLow(UnitOfMeasure unit = null)
        {
            // The fallback chain is the stored low target, then NonFastBGLow from configuration,
            // then 80 mg/dL. The value is converted to the requested unit, or to
            // GetPreferredBgUnit when none is given. With nothing stored or configured and mmol/L
            // preferred, 80 mg/dL comes back converted to mmol/L.
            BDQuantity range = DoGetAppPreferences()?.TargetBgLow; 
            if (range == null)
                range = ConfigBuilder.GetAppConfiguration().GetJson<BgRangeOptions>("blood-glucose-range",
                    null)?.NonFastBGLow;
            if (range == null)
                range = new(80, UnitOfMeasure.MilligramsPerDeciliter);
            var toUnit = unit ?? GetPreferredBgUnit();
            return range?.ConvertTo(toUnit) ;
        }
        
        public BDQuantity TargetBgRangeHigh(UnitOfMeasure unit = null, bool isDefaultRequired = false)
        {
            BDQuantity range = DoGetAppPreferences()?.TargetBgHigh; 
            // isDefaultRequired ignores the stored high target and goes straight to configuration,
            // then to 180 mg/dL. This lets callers get the default even after the user has set
            // their own value.
            if (range == null || isDefaultRequired)
                range = ConfigBuilder.GetAppConfiguration().GetJson<BgRangeOptions>("blood-glucose-range",
                    null)?.NonFastBGHigh;
            if (range == null)
                range = new(180, UnitOfMeasure.MilligramsPerDeciliter);
            var toUnit = unit ?? GetPreferredBgUnit();
            return range?.ConvertTo(toUnit);
        }

        public async Task UpdateGoogleFitConfig(LoginResult result)
        {
            await base.Lock();
            try
            {
                UserAppPreferences doc = DoGetAppPreferences();
                // Only the Google Fit fields change here. With no document, the helper logs an
                // error and nothing is saved; the lock is still released in finally.
                if(IsAppPreferencesAvailable(doc))
                {
                    doc.IsGoogleFitConnected = true;
                    // Access token, refresh token, expiry and a UTC timestamp of when the token
                    // was stored are all written in one save.
                    doc.GoogleFitAccessToken = result.AccessToken;
                    doc.GoogleFitRefreshToken = result.RefreshToken;
                    doc.GoogleFitExpiry = result.AccessTokenExpiration;
                    doc.GooglefitAccessTokenTimeStamp = DateTimeOffset.UtcNow;
                    await  Repo.SaveAsync(doc);
                }
            }
            catch (Exception ex)
            {
                LogError("Error updating google fit config from LoginResult", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task UpdateGoogleFitConfig(RefreshTokenResult result)
        {
            await base.Lock();
            try
            {
                UserAppPreferences doc = DoGetAppPreferences();
                if (IsAppPreferencesAvailable(doc))
                {
                    doc.IsGoogleFitConnected = true;
                    doc.GoogleFitAccessToken = result.AccessToken;
                    // A refresh result sets only the access token and expiry. The refresh token
                    // already stored on the document is kept.
                    doc.GoogleFitExpiry = result.AccessTokenExpiration;
                    doc.GooglefitAccessTokenTimeStamp = DateTimeOffset.UtcNow;
                    await Repo.SaveAsync(doc);
                }
            }
            catch (Exception ex)
            {
                LogError("Error updating google fit config from refreshToken", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task ClearGoogleFitConfig()
        {
            await base.Lock();
            try
            {
                UserAppPreferences doc = DoGetAppPreferences();
                if (IsAppPreferencesAvailable(doc))
                {
                    doc.IsGoogleFitConnected = false;
                    doc.GoogleFitAccessToken = string.Empty;
                    doc.GoogleFitRefreshToken = string.Empty;
                    // The tokens become empty strings and both times become
                    // default(DateTimeOffset), the zero value, rather than null.
                    doc.GoogleFitExpiry = new DateTimeOffset();
                    doc.GooglefitAccessTokenTimeStamp = new DateTimeOffset();
                    await Repo.SaveAsync(doc);
                }
            }
            catch (Exception ex)
            {
                LogError("Error clearing google fit config", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task UpdateGoogleFitSyncTime()
        {
            await base.Lock();
            try
            {
                UserAppPreferences doc = DoGetAppPreferences();
                if (IsAppPreferencesAvailable(doc))
                {
                    doc.GoogleFitDataSyncTimestamp = DateTimeOffset.UtcNow;
                    await Repo.SaveAsync(doc);
                }
            }
            catch (Exception ex)
            {
                LogError("Error in UpdateGoogleFitSyncTime ", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task UpdateGoogleFitConnection(bool isConnected)
        {
            await base.Lock();
            try
            {
                UserAppPreferences doc = DoGetAppPreferences();
                if (IsAppPreferencesAvailable(doc))
                {
                    doc.IsGoogleFitConnected = isConnected;
                    await Repo.SaveAsync(doc);
                }
            }
            catch (Exception ex)
            {
                LogError("Error in UpdateGoogleFitConnection ", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public async Task SetPreferredLocale(string locale)
        {
            await base.Lock();
            // Fetched before the try. DoGetAppPreferences logs its own errors and returns null
            // instead of throwing, and the null case below returns through finally, so the lock is
            // released.
            var pref = DoGetAppPreferences();
            try
            {
                if (pref == null)
                {
                    Logging.Warn("User app preffs was null");
                    return;
                }
                // A case-insensitive match skips the write. A stored en-US and a requested en-us
                // count as unchanged, so the stored casing is kept.
                if (String.Equals(pref.SelectedLocaleCode, locale, StringComparison.OrdinalIgnoreCase))
                    return;
                pref.SelectedLocaleCode = locale;
                await Repo.SaveAsync(pref);
            }
            catch (Exception ex)
            {
                LogError("Error saving preferred primary lang setting in UserAppPreferences", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public string GetPreferredLocale()
        {
            // Reads the cache field directly rather than through DoGetAppPreferences, so this
            // never creates a preferences document. With an empty cache it reads the repository
            // and does not cache the result.
            var prefs = _cachedPrefs ?? 
                        Repo.GetAllDocumentsOfType<UserAppPreferences>(int.MaxValue)?.
                            FirstOrDefault();
            return prefs?.SelectedLocaleCode;
        }

        public async Task UpdateBgRange(BDQuantity low, BDQuantity high)
        {
            await base.Lock();
            try
            {
                UserAppPreferences appPreferences = DoGetAppPreferences();
                if (appPreferences == null)
                {
                    Logging.Error("User app preffs was null while setting BG range");
                    return;
                }
                // The current targets are overwritten and a history entry stamped with local time
                // from DateTimeOffset.Now is appended. BGTargetRanges therefore grows by one on
                // every call, even when the values are unchanged.
                appPreferences.TargetBgLow = low;
                appPreferences.TargetBgHigh = high;
                appPreferences.BGTargetRanges.Add(new BGTargetRange(DateTimeOffset.Now, low, high));
                await Repo.SaveAsync(appPreferences);
            }
            catch (Exception ex)
            {
                LogError("Error updating BG range", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public List<BGTargetRange> GetBGTargetRanges()
        {
            var result = new List<BGTargetRange>();
            try
            {
                var prefs = DoGetAppPreferences();
                // A missing document throws on the dereference and the empty list is returned.
                // Otherwise the stored entries come back converted to the preferred unit.
                result = CheckBGRangeUnitOfMeasurement(prefs.BGTargetRanges, GetPreferredBgUnit());
            }
            catch(Exception ex)
            {
                Logging.Error("Error getting BGTargetrange", e: ex);
            }
            return result;
        }

        private List<BGTargetRange> CheckBGRangeUnitOfMeasurement(List<BGTargetRange> bgTargetRange, UnitOfMeasure units)
        {
            if (bgTargetRange != null && bgTargetRange?.Count > 0)
            {
                foreach (var r in bgTargetRange)
                {
                    // The unit of the high value decides for the whole entry; when it differs,
                    // both values are converted in place. These entries are the ones held by the
                    // cached document, so the conversion changes that in-memory copy without
                    // saving it.
                    if (r?.TargetBgHigh?.TheUnit() != units)
                    {
                        r.TargetBgHigh = r?.TargetBgHigh?.ConvertTo(units);
                        r.TargetBgLow = r?.TargetBgLow?.ConvertTo(units);
                    }
                }
            }
            return bgTargetRange;
        }

        /// <summary>
        /// Logs and returns false for null, so each Google Fit method can skip its save with one
        /// check.
        /// </summary>
        private bool IsAppPreferencesAvailable(UserAppPreferences prefs)
        {
            if (prefs == null)
            {
                LogError("User appPreferences in null ");
                return false;
            }
            return true;
        }

        public async Task UpdateBGMigrationStatusAsync(BGMigrationStatus status)
        {
            await base.Lock();
            try
            {
                UserAppPreferences appPreferences = DoGetAppPreferences();
                if (appPreferences == null)
                {
                    Logging.Error("User app preffs was null while setting BG migration status");
                    return;
                }

                // An unchanged status returns without saving; the lock is still released in
                // finally.
                if (appPreferences.BGMigrationStatus == status)
                    return;

                appPreferences.BGMigrationStatus = status;
                await Repo.SaveAsync(appPreferences);
            }
            catch (Exception ex)
            {
                LogError("Error updating bg migration status", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public bool IsFhirR4MigrationComplete()
        {
            // Stays false for a missing user and for any caught exception.
            var result = false;
            try
            {
                // An onboarded user with default channels and a preferences document gets the
                // stored flag. A user not yet onboarded gets true. A missing user, missing
                // channels or missing document gives false.
                var user = Repo.GetAllDocumentsOfType<IdmUser>(1)?.FirstOrDefault();
                if (user != null && user.OnboardingCompletedOn.HasValue)
                {
                    //already onboarded users
                    if (Repo.GetDefaultChannels() != null && Repo.GetDefaultChannels().Any())
                    {
                        var prefs = DoGetAppPreferences();
                        // A second attempt that reads the repository directly, in case the cached
                        // path returned null.
                        prefs ??= Repo?.GetAllDocumentsOfType<UserAppPreferences>(int.MaxValue)?.FirstOrDefault();
                        if (prefs != null)
                            return prefs.IsFhirR4MigrationComplete; // app preferences will be there if user is onboarded
                    }
                }
                
                if(user is not null && !user.OnboardingCompletedOn.HasValue)
                    return true;//returning true for new users
            }
            catch(Exception ex)
            {
                LogError("Error getting Fhir migration status", ex);
            }
            return result;
        }

        public async Task UpdateFhirR4MigrationStatus(bool isUpdated)
        {
            await base.Lock();
            try
            {
                UserAppPreferences appPreferences = DoGetAppPreferences();
                // There is no null check here: a missing document throws, the error is logged and
                // the status is not saved.
                appPreferences.IsFhirR4MigrationComplete = isUpdated;
                await Repo.SaveAsync(appPreferences);
            }
            catch (Exception ex)
            {
                LogError("Error updating FhirR4 migration status", ex);
            }
            finally
            {
                base.ReleaseLock();
            }
        }

        public BGMigrationStatus BGMigrationStatus
        {
            get {
                // Read without the lock. Returns BGMigrationStatus.Default when no document can be
                // found or created.
                UserAppPreferences appPreferences = DoGetAppPreferences();
                if (appPreferences == null)
                {
                    Logging.Error("User app preffs was null while getting BG migration status");
                    return BGMigrationStatus.Default;
                }
                return appPreferences.BGMigrationStatus;
            }
        }
        
    }
}
