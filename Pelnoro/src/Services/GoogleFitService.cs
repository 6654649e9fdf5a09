/*
 * Connects the app to Google Fit through an OpenID Connect login, keeps the tokens in app
 * preferences, and copies aggregated daily step totals into the activity service. The class serves
 * both the device manager, as an IDeviceService, and the health-platform screens: Add, LoginUser
 * and Configure register the Google Fit source model and mark its docstore HealthPlatformDevice
 * document connected, while the Remove paths unregister it, clear the tokens and mark it
 * disconnected. SyncData and Configure both take the base-class lock and run DoSyncData, which
 * requests month-long windows of one-day buckets from the Fit aggregate endpoint. Most methods log
 * exceptions and report failure through their return values instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Utilities;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    public class GoogleFitService : ServiceBase, IGoogleFitService, IDeviceService
    {
        /// <summary>
        /// StepCountDataType is sent as the dataTypeName of each aggregate request, and
        /// GoogleFitIdentifier is the key shared by the DeviceModel from GetSource and the
        /// HealthPlatformDevice document found or created by GetSourceDoc.
        /// </summary>
        public const string StepCountDataType = "com.google.step_count.delta",
            StepCountDataSourceId = "derived:com.google.step_count.delta:com.google.android.gms:estimated_steps",
            BGDataType = "com.google.blood_glucose",
            BGDataSourceId = "derived:com.google.blood_pressure:com.google.android.gms:merged",
            GoogleFitIdentifier = "da726e1e-d93b-4218-9099-a79f4b0ac890";

        /// <summary>
        /// Re-reads the app configuration on every access and picks the fitness-tracker category
        /// whose Name equals the GoogleFit platform enum's member value; its Type text decides
        /// which OAuth scopes are requested and whether steps are synced at all.
        /// </summary>
        public Category SupportedType =>
            ConfigBuilder.GetAppConfiguration()
                .GetJson<FitnessTrackerOptions>("appconfiguration-fitness-trackers", null)
                .Category.FirstOrDefault(x =>
                    x.Name.Equals(HealthPlatformDevice.PlatformType.GoogleFit.GetEnumMemberAttrValue()));

        /// <summary>
        /// Also read from configuration on every access; CreateOAuth takes the client id and
        /// redirect URL for the current platform from it.
        /// </summary>
        public GoogleFitConfiguration GoogleFitConfig =>
            ConfigBuilder.GetAppConfiguration()
                .GetJson<GoogleFitConfiguration>("appconfiguration-google-fit-configurations", null);

        public GoogleFitService(IErrorHandler errorHandler) : base(errorHandler)
        {
        }

        public async Task<bool> IsConnected()
        {
            // Connection state comes only from the stored preferences flag, not from the device
            // manager or the docstore document.
            var appPrefs = await AppPreferencesService.GetAppPreferences();
            return appPrefs != null && appPrefs.IsGoogleFitConnected;
        }

        /// <summary>
        /// The model is registered as available regardless of login state, but it is registered as
        /// connected only when preferences say Google Fit is connected; a token refresh follows
        /// only in that case.
        /// </summary>
        public async Task Add()
        {
            try
            {
                var source = GetSource();
                if (!DeviceManager.AvailableDevices.Contains(source))
                {
                    DeviceManager.RegisterModel(source);
                }

                var userPreference = await AppPreferencesService.GetAppPreferences();
                // Either missing preferences or a false flag stops here, leaving the source
                // available but not connected.
                if (userPreference == null || userPreference.IsGoogleFitConnected == false)
                {
                    return;
                }

                if (!DeviceManager.ConnectedDevices.Contains(source))
                {
                    DeviceManager.RegisterConnectedDevice(source);
                }

                await RefreshAccessToken();
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Error Processing GoogleFitService.Add ", ex);
            }
        }

        public void Remove()
        {
            DeviceManager.UnregisterConnectedDevice(GetSource());
        }

        /// <summary>
        /// Triggers the OAuth login and returns the Login result
        /// </summary>
        /// <returns>
        /// Login result
        /// </returns>
        public async Task<HealthPlatformMessage> LoginUser()
        {
            // Starts as a failure message so that any early return or caught exception reports a
            // sync failure to the caller.
            var gfMessage = new HealthPlatformMessage()
            {
                MessageType = HealthPlatformMessageType.SyncFailure,
                Message = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitSyncError
            };
            try
            {
                var options = CreateOAuth();

                // Opens the system browser through the IBrowser located in CreateOAuth; a user
                // cancel or an OAuth error comes back as IsError instead of an exception.
                LoginResult loginResult = await options.LoginAsync(new IdentityModel.OidcClient.LoginRequest());

                if (loginResult.IsError)
                {
                    return gfMessage;
                }

                // Tokens are stored before the document is touched, so RefreshAccessToken can use
                // them even if the later steps fail.
                await SaveInfo(loginResult);

                var deviceDoc = await GetSourceDoc();
                deviceDoc.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Connected;
                deviceDoc.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;
                // On a docstore conflict the save is retried through ResolveSaveConflict with the
                // same document instead of surfacing the error.
                try
                {
                    await Repo.SaveAsync(deviceDoc);
                }
                catch (DocstoreConflictException<HealthPlatformDevice> exc)
                {
                    LogError("Forcing resolve conflict inLoginUser", exc);
                    Repo.ResolveSaveConflict(deviceDoc);
                }

                var source = GetSource();
                // When the device manager already reports the source as connected, the failure
                // message built above is returned, even though tokens and the document were
                // updated; Configure then treats the call as unsuccessful.
                if (DeviceManager.IsConnected(source))
                {
                    return gfMessage;
                }

                if (!DeviceManager.ConnectedDevices.Contains(source))
                {
                    DeviceManager.RegisterConnectedDevice(source);
                }

                // Only this path turns the message into Connected, which is the sole value
                // Configure accepts as success.
                gfMessage.MessageType = HealthPlatformMessageType.Connected;
                gfMessage.Message = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitConnected;
                var dict = new Dictionary<string, string>()
                {
                    {"Device Name", source.Name}
                };
                AnalyticsService.TrackEventInBackground("GoogleFit - Connected", dict);
            }
            catch (Exception loginEx)
            {
                errorHandler.LogError(this, "Error Processing GoogleFitService.LoginUser", loginEx);
            }

            return gfMessage;
        }

        /// <summary>
        /// Only an exception thrown synchronously while starting RemoveInfo is caught here; a
        /// failure inside the returned task reaches whoever awaits it.
        /// </summary>
        public Task LogOutAsync()
        {
            try
            {
                return RemoveInfo();
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Error Processing GoogleFitService.LogOutAsync", e);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Refreshes the access token if required
        /// </summary>
        public async Task<bool> RefreshAccessToken()
        {
            // Returns true when the stored token is still valid or a refresh succeeded, and false
            // when there is no refresh token, the refresh fails, or an exception is thrown.
            var result = false;
            try
            {
                var appPrefs = await AppPreferencesService.GetAppPreferences();
                var refreshToken = appPrefs?.GoogleFitRefreshToken;
                if (string.IsNullOrEmpty(refreshToken))
                {
                    errorHandler.LogError(this, "GoogleFit RefreshToken is null ");
                    return result;
                }

                // A missing expiry makes the comparison below false (lifted comparison with null),
                // so the token is refreshed; e.g. expiry 10:05 UTC checked at 10:00 returns true
                // without a network call.
                var expiry = (await AppPreferencesService.GetAppPreferences())?.GoogleFitExpiry;
                if (DateTimeOffset.UtcNow < expiry)
                    return true;

                RefreshTokenResult loginResult =
                    await CreateOAuth().RefreshTokenAsync(refreshToken);

                result = !loginResult.IsError;
                // On Android a failed refresh logs the user out of Google Fit, clearing stored
                // tokens; the else branch runs both after a successful refresh and after a failed
                // one on any other platform.
                if (loginResult.IsError && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    errorHandler.LogError(this, $"Error Processing GoogleFit RefreshAccessToken {loginResult.Error}");
                    await LogOutAsync();
                }
                else
                {
                    await AppPreferencesService.UpdateGoogleFitConfig(loginResult);
                }
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Error Processing GoogleFitService.RefreshAccessToken", e);
            }

            return result;
        }

        /// <summary>
        /// Syncs the data from the Fit Api to our database
        /// </summary>
        public async Task<DeviceServiceResult> SyncData()
        {
            // The lock is held across the whole sync so that it cannot overlap with Configure,
            // which takes the same lock before its own DoSyncData call.
            await Lock();
            var result = new DeviceServiceResult();
            try
            {
                // Until the first main docstore sync has finished, nothing is synced and the
                // default DeviceServiceResult is returned.
                if (DocstoreManager.IsFirstMainSyncCompleted)
                {
                    result = await DoSyncData();
                }
            }
            catch (Exception exc)
            {
                LogError("Error in googlefit sync", exc);
            }
            finally
            {
                ReleaseLock();
            }
            return result;
        }
        
        private async Task<DeviceServiceResult> DoSyncData()
        {
            // Defaults to a failure result with the sync-failed text; only the branches below
            // switch it to success.
            var result = new DeviceServiceResult()
            {
                NavigateHomeRequested = false,
                DisconnectRequested = false,
                IsSuccess = false,
                MessageToDisplay = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitSyncFailedText
            };
            try
            {
                var timeStamp = (await AppPreferencesService.GetAppPreferences())?.GoogleFitDataSyncTimestamp;
                // Throttles syncs to one per three seconds: last sync at 10:00:00 checked at
                // 10:00:02 gives false and skips the fetch. A null timestamp also gives false,
                // because comparing with null is false, so no fetch happens then either.
                var invokeSync = timeStamp?.AddSeconds(3) < DateTimeOffset.UtcNow;

                if (invokeSync)
                {
                    // Blood glucose is fetched only after steps succeed; either step returning
                    // false leaves the failure result in place.
                    var syncResult = await GetGoogleFitStepsDataAsync();
                    if (syncResult)
                    {
                        syncResult = await GetGoogleFitBGDataAsync();
                    }

                    if (syncResult)
                    {
                        result.IsSuccess = true;
                        result.MessageToDisplay = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitSyncSuccessText;
                    }
                    // The sync time is stamped whenever a fetch was attempted, whether or not it
                    // succeeded, which restarts the three-second window.
                    await AppPreferencesService.UpdateGoogleFitSyncTime();
                }
                else
                {
                    // A skipped sync is reported as a success with the success text.
                    result.IsSuccess = true;
                    result.MessageToDisplay = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitSyncSuccessText;
                }                
            }
            catch (Exception ex)
            {
                LogError("Error in GoogleFit DoSyncData", ex);
            }

            return result;
        }

        /// <summary>
        /// Sync the Google Fit steps data to our backend
        /// </summary>
        /// <returns>
        /// True if successful, otherwise false
        /// </returns>
        private async Task<bool> GetGoogleFitStepsDataAsync()
        {
            var result = true;
            try
            {
                // If the configured category lists no "steps" type, the step sync is skipped and
                // counted as successful.
                if (!SupportedType.Type.Contains("steps"))
                    return result;

                var dataPoints = await GetDataAsync(StepCountDataType);
                var healthPlatformDataList = new List<HealthPlatformDataModel>();

                foreach (var dataSet in dataPoints)
                {
                    // Each day bucket becomes one reading: the string count is turned into a
                    // decimal Count quantity, keyed by the bucket's local start time.
                    healthPlatformDataList.Add(new HealthPlatformDataModel()
                    {
                        Reading = new BDQuantity(Convert.ToDecimal(dataSet.Value), LANBEREX.Docstore.Fhir.UnitOfMeasure.Count),
                        TimeStamp = dataSet.Key
                    });
                }

                var deviceDoc = await GetSourceDoc();

                // Passes the HealthPlatformDevice document as the source of the readings; the
                // document may have been created by GetSourceDoc just now.
                await ActivityService.LogSteps(healthPlatformDataList, deviceDoc, false);
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Error Processing GoogleFitService.GetGoogleFitStepsData", e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sync the Google Fit BG data to our backend
        /// </summary>
        /// <returns>
        /// True if successful, otherwise false
        /// </returns>
        private async Task<bool> GetGoogleFitBGDataAsync()
        {
            return true;
        }

        /// <summary>
        /// Gets the aggregated data from Google Fit, one month per request
        /// </summary>
        /// <returns>A result dict of date and value</returns>
        private async Task<Dictionary<DateTimeOffset, string>> GetDataAsync(string dataTypeName)
        {
            // Collects one entry per returned value, keyed by the data point's start converted
            // from nanoseconds to a local DateTimeOffset.
            var results = new Dictionary<DateTimeOffset, string>();
            // Bucket width in milliseconds: 24 × 60 × 60 × 1000 = 86400000, so Fit returns one
            // aggregate per day.
            int chunk = 86400000;
            var profile = await this.UserProfileService.GetUserDoc();
            var profileStart = profile.StartDate.Value.DateTime;
            // Counts calendar months between the profile start date and now; start March 2022 and
            // now May 2024 gives 2 × 12 + 5 − 3 = 26 requests, while anything up to 12 months
            // still gives 12.
            var wholeMonths = (DateTime.Now.Year - profileStart.Year) * 12 + DateTime.Now.Month - profileStart.Month;
            var months = wholeMonths > 12 ? wholeMonths : 12;

            var utc = DateTime.UtcNow;
            // These DateTime values have unspecified kind, so the DateTimeOffset constructors
            // below apply the device's local offset to dates taken from the UTC calendar.
            DateTime firstDayOfMonth = new DateTime(utc.Year, utc.Month, 1);
            DateTime lastDayOfMonth = new DateTime(utc.Year, utc.Month,
                DateTime.DaysInMonth(utc.Year, utc.Month), 23, 59, 59);
            var endTime = new DateTimeOffset(lastDayOfMonth);
            var startTime = new DateTimeOffset(firstDayOfMonth);
            try
            {
                // Iteration 1 covers the current month; after a response, iteration i moves the
                // window to the month i months before now, so with 12 iterations the last one
                // requests the month 11 back.
                for (int i = 1; i <= months; i++)
                {
                    // Builds the aggregate request body by hand: one aggregateBy entry for the
                    // data type, one-day bucketByTime, and the window bounds in Unix milliseconds.
                    string sb = "{" + "  \"aggregateBy\": [{"
                                + $"\"dataTypeName\": \"{dataTypeName }\"" + " }]," + "  "
                                + string.Format("\"bucketByTime\": {{ \"durationMillis\": {0} }}, ", chunk)
                                + string.Format("\"startTimeMillis\": {0},  ", startTime.ToUnixTimeMilliseconds())
                                + string.Format("\"endTimeMillis\": {0}}}", endTime.ToUnixTimeMilliseconds());

                    // The token is checked before every monthly request; if it cannot be made
                    // valid the loop stops and only the months already fetched are returned.
                    if (!await RefreshAccessToken())
                    {
                        break;
                    }

                    var appPrefs = await AppPreferencesService.GetAppPreferences();
                    var body = await GetData(
                        appPrefs?.GoogleFitAccessToken ??
                        string.Empty,
                        "https://www.googleapis.com/fitness/v1/users/me/dataset:aggregate", sb);

                    // The window moves to the next earlier month only after a non-empty body; an
                    // empty body leaves startTime and endTime unchanged for the next iteration.
                    if (!string.IsNullOrEmpty(body))
                    {
                        var result = JsonConvert.DeserializeObject<RootObject>(body);
                        // Flattens buckets, datasets, points and values into (point, value) pairs,
                        // so every value is keyed by its own point's start time.
                        var dataSet = result?.Bucket?.SelectMany(bucket =>
                            bucket.Dataset.SelectMany(dataset =>
                                dataset.Point.SelectMany(point =>
                                    point.Value.Select(val => (point, val)))));

                        foreach (var (point, val) in dataSet)
                        {
                            // Dictionary.Add throws on a key already present; the catch below then
                            // ends the whole loop, keeping the results gathered so far.
                            results.Add(point.StartTimeNanos.ConvertNanoSecondsToLocalDateTimeOffset(), val.IntVal);
                        }

                        var utc2 = DateTimeOffset.UtcNow.AddMonths(-i);
                        startTime = new DateTimeOffset(new DateTime(utc2.Year, utc2.Month, 1));
                        endTime = new DateTimeOffset(new DateTime(startTime.Year, startTime.Month,
                            DateTime.DaysInMonth(startTime.Year, startTime.Month), 23, 59, 59));
                    }
                }
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Error Processing GetGoogleFitStepsData.GetDataAsync", e);
            }

            return results;
        }

        /// <summary>
        /// Generic API Call implementation
        /// </summary>
        /// <param name="accessToken">The access token</param>
        /// <param name="requestUri">The URI to call</param>
        /// <param name="body">The request body</param>
        /// <returns>The response as a json string</returns>
        private async Task<string> GetData(string accessToken, string requestUri, string body)
        {
            var responseText = string.Empty;
            try
            {
                // Builds a new client per call with the bearer token as its default Authorization
                // header.
                var httpClient = new HttpClient()
                {
                    DefaultRequestHeaders =
                    {
                        Authorization =
                            new AuthenticationHeaderValue("Bearer", accessToken)
                    }
                };

                var response = await httpClient.PostAsync(requestUri,
                    new StringContent(body, Encoding.UTF8, "application/json"));

                // The body is read and returned whatever the status code, so an error response's
                // JSON reaches the caller; only a thrown exception yields the empty string.
                responseText = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                errorHandler.LogWarning(this, $"[System.Net.WebException] Unsuccessful POST against {requestUri}");
            }

            return responseText;
        }

        /// <summary>
        /// Builds a new DeviceModel on each call; Contains and IsConnected checks against the
        /// device manager therefore depend on how DeviceModel compares instances, with the shared
        /// Identifier as the stable key.
        /// </summary>
        private DeviceModel GetSource()
        {
            return new DeviceModel()
            {
                Name = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitDisplayText,
                DeviceTypeName = HealthPlatformDevice.PlatformType.GoogleFit.GetEnumMemberAttrValue(),
                Description = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitSubText,
                ShowDescription = true,
                Identifier = GoogleFitIdentifier,
                Manufacturer = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitManufacturer,
                RequiresBluetooth = false,
                SupportsMultipleConnections = false,
                CustomIcon = "googlefit.png",
                DisconnectText = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.Disconnect,
                ActionDisplayName = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.ConnectDeviceCategory,
                DeviceService = this
            };
        }

        /// <summary>
        /// Returns null if reading the configuration or building the client throws; the caller then
        /// fails when it uses the client, inside its own catch block.
        /// </summary>
        private OidcClient CreateOAuth()
        {
            OidcClient clientOptions = null;
            try
            {
                var authOptions = IoCRegistry.Locate<IConfigBuilder>().GetAppConfiguration()
                    .GetJson<LANBEREX.Docstore.Auth.ClientOptions>("appconfiguration-client-auth-options", null);

                // Endpoint validation is turned off, and the access-token hash check is disabled
                // in the policy below.
                var discoveryPolicy = new DiscoveryPolicy()
                {
                    ValidateEndpoints = false, Authority = "https://accounts.google.com"
                };
                // The base OpenID scopes are always requested; each Fit read scope is added only
                // when the configured category Type mentions "steps" or "bg".
                var scope = "openid profile email ";
                if (SupportedType.Type.Contains("steps"))
                {
                    scope += " https://www.googleapis.com/auth/fitness.activity.read";
                }

                if (SupportedType.Type.Contains("bg"))
                {
                    scope += " https://www.googleapis.com/auth/fitness.blood_glucose.read";
                }

                clientOptions = new OidcClient(new OidcClientOptions()
                {
                    Authority = "https://accounts.google.com",
                    ClientId = Device.RuntimePlatform == "Android"
                        ? GoogleFitConfig.AndroidClientId
                        : GoogleFitConfig.iOSClientId,
                    Scope = scope,
                    RedirectUri = Device.RuntimePlatform == "Android"
                        ? GoogleFitConfig.AndroidRedirectUrl
                        : GoogleFitConfig.iOSRedirectUrl,
                    Browser = IoCRegistry.Locate<IBrowser>(),
                    Policy = new Policy() { Discovery = discoveryPolicy, RequireAccessTokenHash = false }
                });
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Error Processing GetGoogleFitStepsData.CreateOAuth", e);
            }

            return clientOptions;
        }

        private Task SaveInfo(LoginResult loginResult)
        {
            return AppPreferencesService.UpdateGoogleFitConfig(loginResult);
        }

        private Task RemoveInfo()
        {
            return AppPreferencesService.ClearGoogleFitConfig();
        }

        #region IDeviceService implementation

        public bool IsConfigured
        {
            get
            {
                // Blocks the caller until the document lookup finishes, and that lookup may create
                // or update the HealthPlatformDevice document as a side effect.
                var sourceInfo = GetSourceDoc().WaitSynchronouslyForResult();
                return sourceInfo != null && sourceInfo.ConnectionStatus ==
                       HealthPlatformDevice.ConnectionStatusType.Connected;
            }
        }

        /// <summary>
        /// A new list is built on each access; its single Sync item runs OnSyncMenuAction.
        /// </summary>
        public List<DeviceMenuItem> MenuActions => new List<DeviceMenuItem>
        {
            new DeviceMenuItem
            {
                Title = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.Sync,
                Action = OnSyncMenuAction
            }
        };

        public async Task<DeviceServiceResult> Configure()
        {
            bool success = false;
            HealthPlatformMessage healthPlatformMessage = null;
            try
            {
                // Taken inside the try so that the finally releases it on every path; DoSyncData
                // is called directly because SyncData would call Lock again.
                await Lock();
                var response = await LoginUser();
                healthPlatformMessage = response;
                // Only a Connected message counts; LoginUser's failure message, including the
                // already-connected case, leaves success false and skips the sync.
                success = response != null && response.MessageType == HealthPlatformMessageType.Connected;
                if (success)
                {
                    var syncResult = await DoSyncData();
                    if (syncResult.IsSuccess)
                    {
                        // Only a successful sync shows a toast; the returned result carries the
                        // login message, not the sync message.
                        BaseBDViewModel.ShowToastOrBasicPopup(syncResult.MessageToDisplay, false);
                    }
                }
            }
            catch (Exception exc)
            {
                LogError("Error while configuring HealthKit V2", exc);
            }
            finally
            {
                ReleaseLock();
            }

            return new DeviceServiceResult()
            {
                IsSuccess = success,
                NavigateHomeRequested = false,
                MessageToDisplay = healthPlatformMessage?.Message
            };
        }

        /// <summary>
        /// Logs out and marks the document disconnected, but does not unregister the source from
        /// the device manager, unlike Remove(string).
        /// </summary>
        public async Task RemoveGoogleFitRegisteredDeviceAsync()
        {
            try
            {
                await LogOutAsync();

                var deviceDoc = await GetSourceDoc();
                if (deviceDoc != null)
                {
                    deviceDoc.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Disconnected;
                    deviceDoc.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;
                    try
                    {
                        await Repo.SaveAsync(deviceDoc);
                    }
                    catch (DocstoreConflictException<HealthPlatformDevice> exc)
                    {
                        LogError("Forcing resolve conflict inRemove", exc);
                        Repo.ResolveSaveConflict(deviceDoc);
                    }

                    AnalyticsService.TrackEventInBackground("GoogleFit - Disconnection ");
                }
                else
                {
                    LogWarning("Could not find connected device to remove.");
                }
            }
            catch (Exception exc)
            {
                LogError("Error removing connected device.", exc);
            }
        }

        /// <summary>
        /// An identifier not among the connected devices counts as success with an empty message;
        /// otherwise the source is unregistered, tokens are cleared and the document is marked
        /// disconnected, with any exception turning the result into a failure.
        /// </summary>
        public async Task<DeviceServiceResult> Remove(string identifier)
        {
            bool success = true;
            string message = string.Empty;
            try
            {
                var source = DeviceManager.ConnectedDevices.FirstOrDefault(d => d.Identifier.Equals(identifier));
                if (source == null)
                {
                    LogWarning("Could not find connected device to remove.");
                    return new DeviceServiceResult()
                    {
                        IsSuccess = success,
                        NavigateHomeRequested = false,
                        MessageToDisplay = message
                    };
                }

                DeviceManager.UnregisterConnectedDevice(source);
                await LogOutAsync();
                var deviceDoc = await GetSourceDoc();
                deviceDoc.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Disconnected;
                deviceDoc.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;
                try
                {
                    await Repo.SaveAsync(deviceDoc);
                }
                catch (DocstoreConflictException<HealthPlatformDevice> exc)
                {
                    LogError("Forcing resolve conflict inRemove", exc);
                    Repo.ResolveSaveConflict(deviceDoc);
                }

                AnalyticsService.TrackEventInBackground("GoogleFit - Disconnection ");
                message = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitDisconnected;
            }
            catch (Exception exc)
            {
                LogError("Error removing connected device.", exc);
                success = false;
            }

            return new DeviceServiceResult()
            {
                IsSuccess = success,
                NavigateHomeRequested = false,
                MessageToDisplay = message
            };
        }

        public Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        private Task<DeviceServiceResult> OnSyncMenuAction(DeviceMenuItemActionParams arg)
        {
            // A menu call without params or without a source returns a failure result without
            // syncing or taking the lock.
            return arg?.Source != null
                ? SyncData()
                : Task.FromResult(new DeviceServiceResult()
                {
                    IsSuccess = false,
                    NavigateHomeRequested = false,
                    MessageToDisplay = null
                });
        }

        /// <summary>
        /// Finds or creates the single Google Fit HealthPlatformDevice document and links it to
        /// this phone's PhoneDevice document; returns null when no matching phone document exists
        /// or any step throws.
        /// </summary>
        private async Task<HealthPlatformDevice> GetSourceDoc()
        {
            try
            {
                string uniqueIdentifier = GoogleFitIdentifier;
                string manufactuer = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.GoogleFitManufacturer;
                string phoneDeviceId = SystemInfoService.GetDeviceId();
                var phoneDevices = Repo.GetAllDocumentsOfType<PhoneDevice>();
                // A phone document with a null Identifier is accepted as well as one matching this
                // device's id; the most recently modified one wins.
                List<PhoneDevice> sourcePd =
                    phoneDevices?.Where(pd =>
                        pd.Identifier == null || pd.Identifier == phoneDeviceId)
                        .OrderByDescending(pd => pd.ModifiedOn).ToList();

                PhoneDevice sourcePhone = sourcePd?.FirstOrDefault();
                if (sourcePhone == null)
                {
                    return null;
                }

                var values = Repo.GetAllDocumentsOfType<HealthPlatformDevice>();
                var sourceDevices =
                    values?.Where(sd => sd.Identifier == uniqueIdentifier && sd.Manufacturer == manufactuer);

                var hpDevice = sourceDevices?.FirstOrDefault();

                try
                {
                    if (hpDevice == null)
                    {
                        var user = await UserProfileService.GetUserDoc();
                        hpDevice = new HealthPlatformDevice(user, uniqueIdentifier, null,
                            manufactuer, new List<string> { sourcePhone.Id });
                        hpDevice.Platform = HealthPlatformDevice.PlatformType.GoogleFit;
                        await Repo.SaveAsync(hpDevice);
                    }
                    else
                    {
                        // The document is saved only when it is new or this phone's document id is
                        // not yet linked, so repeated calls write nothing.
                        if (hpDevice.PhoneDeviceDocIds == null ||
                            !hpDevice.PhoneDeviceDocIds.Contains(sourcePhone.Id))
                        {
                            hpDevice.AddPhoneDeviceDocId(sourcePhone.Id);
                            hpDevice.Platform = HealthPlatformDevice.PlatformType.GoogleFit;
                            await Repo.SaveAsync(hpDevice);
                        }
                    }
                }
                catch (DocstoreConflictException<HealthPlatformDevice> exc)
                {
                    LogError("Resolving conflict error in SoftwareEventDevice", exc);
                    if (hpDevice != null)
                    {
                        // On a save conflict the latest stored copy is reloaded, gets the phone id
                        // added, and is force-resolved; the method still returns the local
                        // instance, not the reloaded one.
                        var hpDeviceLatest = Repo.Get<HealthPlatformDevice>(hpDevice.Id);
                        hpDeviceLatest.AddPhoneDeviceDocId(sourcePhone.Id);
                        Repo.ResolveSaveConflict(hpDeviceLatest);
                    }
                }

                return hpDevice;
            }
            catch (Exception e)
            {
                LogError("Error Getting HealthPlatformDevice", e);
            }

            return null;
        }
        #endregion
    }
}
