/*
 * Wraps a LaunchDarkly mobile client that identifies a user and reads typed feature flags.
 * Identify or IdentifyAsync must run first: they build a named or anonymous User, create or
 * re-identify the shared ldClient, raise the static status event and hook flag-change forwarding.
 * Every typed getter first retries initialization through a circuit breaker, then evaluates the
 * flag and passes the result to GetReturnValue, which returns it, falls back to a registered
 * default or logs an error. Attribute methods rebuild the User from the current custom attributes
 * and re-identify the client.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static LANBEREX.Common.Mobile.Core.Logging.Errors;
using LaunchDarkly.Sdk;
using Polly;

namespace LANBEREX.Common.Mobile.Core.Services.FeatureFlag
{
    public class FeatureFlagService : IFeatureFlagService
    {
        #region Constructors

        /// <summary>
        /// Raised with a copy of each change reported by the client's flag tracker, once Identify
        /// or IdentifyAsync has subscribed on an initialized client.
        /// </summary>
        public event EventHandler<LaunchDarkly.Sdk.Client.Interfaces.FlagValueChangeEvent> FlagChanged;

        /// <summary>
        /// Static, so handlers see reports from every instance; raised after each identify and each
        /// re-initialization attempt.
        /// </summary>
        public static event EventHandler<LdOutageModel> LdClientInitializeStatusChanged;

        /// <summary>
        /// The breaker counts a returned client that exists but is not initialized as a failure;
        /// one such result opens the circuit for a minute, during which Execute throws
        /// BrokenCircuitException without running the delegate.
        /// </summary>
        public FeatureFlagService()
        {
            // set polly policy
            // circuit breaker policy queries _ldClient
            _circuitBreakerPolicy = Polly.Policy
                .HandleResult<LaunchDarkly.Sdk.Client.LdClient>(ldclient => ldclient != null && ldclient.Initialized == false)
                .CircuitBreaker(1, TimeSpan.FromMinutes(1));
        }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// Last User built by GetUser or GetAnonymousUser; re-initialization recreates the client
        /// with it.
        /// </summary>
        private User user;
        /// <summary>
        /// Volatile so other threads read the latest client assigned by identify, re-initialization
        /// or the Instance setter.
        /// </summary>
        private volatile LaunchDarkly.Sdk.Client.LdClient ldClient;
        /// <summary>
        /// Last failure message set by GetReturnValue; a later successful evaluation does not clear
        /// it.
        /// </summary>
        public string errorMessage;
        private Polly.CircuitBreaker.CircuitBreakerPolicy<LaunchDarkly.Sdk.Client.LdClient> _circuitBreakerPolicy;

        public LaunchDarkly.Sdk.Client.LdClient Instance
        {
            // Throws rather than returning null, so any use before Identify fails at once; code
            // that must tolerate no client reads ldClient directly.
            get => ldClient ?? throw new Exception("FeatureFlagService Instance is null,Identify() has to be called first");
            set => ldClient = value;
        }

        /// <summary>
        /// Per-key fallbacks from SetDefaultValue, stored boxed, used when a flag is not found or
        /// the client is not initialized.
        /// </summary>
        Dictionary<string, object> _defaultValues = new Dictionary<string, object>();

        private readonly object _createInstanceLock = new object();

        #endregion

        #region IFeatureFlagService interface methods

        public void Identify(string userID, string environment, string country, Dictionary<string, string> userAttributes = null)
        {
            // A null or empty id makes an anonymous user from the country and the attributes
            // exactly as given.
            if (string.IsNullOrEmpty(userID))
            {
                user = GetAnonymousUser(country, userAttributes);
            }
            else
            {
                // For a named user with a client already present, the current user's custom
                // attributes are passed to Add on this dictionary, which is the caller's own
                // object when one was supplied.
                if (ldClient != null)
                {
                    userAttributes = userAttributes ?? new Dictionary<string, string>();
                    userAttributes.Add(Instance.User.GetUserAttributes());
                }

                user = GetUser(userID, country, userAttributes);
            }

            //Set LdClient object
            ldClient = SetLDClient(user, environment, false);
            // Published after every identify, whether or not the client came up initialized.
            OnLdClientInitializationStatusChanged();

            // A client that initializes later through re-initialization is not hooked until the
            // next Identify.
            if (ldClient.Initialized)
            {
                SubscribeOnFlagChangeEvent();
            }
        }

        /// <summary>
        /// Same flow as Identify, but awaits the client's own async identify or init, without the
        /// creation lock or the 5-second wait.
        /// </summary>
        public async Task IdentifyAsync(
            string userID,
            string environment,
            string country,
            Dictionary<string, string> userAttributes = null)
        {
            if (string.IsNullOrEmpty(userID))
            {
                user = GetAnonymousUser(country, userAttributes);
            }
            else
            {
                if (ldClient != null)
                {
                    userAttributes = userAttributes ?? new Dictionary<string, string>();
                    userAttributes.Add(Instance.User.GetUserAttributes());
                }

                user = GetUser(userID, country, userAttributes);
            }

            //Set LdClient object
            ldClient = await SetLDClientAsync(user, environment);
            OnLdClientInitializationStatusChanged();

            if (ldClient.Initialized)
            {
                SubscribeOnFlagChangeEvent();
            }
        }

        void OnLdClientInitializationStatusChanged()
        {
            // A null AllFlags result makes the lifted comparison false, so cached variation is
            // reported only with at least one flag.
            LdClientInitializeStatusChanged?.Invoke(this,
                new LdOutageModel()
                {
                    IsLdHasCachedVariation = ldClient.AllFlags()?.Count > 0,
                    IsLdClientInitialized = ldClient.Initialized
                });
        }

        /// <summary>
        /// When the client is not initialized, rebuilds it with the stored user and its existing
        /// mobile key; after a rebuild that still is not initialized, the breaker skips further
        /// rebuilds for a minute.
        /// </summary>
        private void CheckForLdClientInitialization()
        {
            try
            {
                if (!ldClient.Initialized)
                {
                    _circuitBreakerPolicy.Execute(() =>
                    {
                        // Passing true makes SetLDClient dispose and replace the client instead of
                        // re-identifying it.
                        ldClient = SetLDClient(user, ldClient.Config.MobileKey, true);
                        OnLdClientInitializationStatusChanged();
                        return ldClient;
                    });
                }
            }
            catch (Polly.CircuitBreaker.BrokenCircuitException)
            {
                // skip execution of polly policy if circuit.IsOpen
                // no way to query policy - inference on policy.BrokenException type
            }
        }

        /// <summary>
        /// userDefault keeps the caller's value so GetReturnValue can test whether it equals the
        /// type default; with SetDefaultValue(k, true), both GetBool(k) and GetBool(k, false)
        /// return true for a missing flag.
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false)
        {
            CheckForLdClientInitialization();

            var userDefault = defaultValue;

            LaunchDarkly.Sdk.EvaluationDetail<bool> evaluation = Instance.BoolVariationDetail(key, defaultValue);

            return GetReturnValue(key, userDefault, evaluation);
        }

        /// <summary>
        /// GetInt(k, 5) returns 5 for a missing flag even with a registered 9, while GetInt(k)
        /// returns 9.
        /// </summary>
        public int GetInt(string key, int defaultValue = default)
        {
            CheckForLdClientInitialization();

            var userDefault = defaultValue;

            LaunchDarkly.Sdk.EvaluationDetail<int> evaluation = Instance.IntVariationDetail(key, defaultValue);

            return GetReturnValue(key, userDefault, evaluation);
        }

        /// <summary>
        /// A registered default for a float flag must be boxed as float; a double or int fails the
        /// unbox cast in GetReturnValue, which logs it and returns the caller's default.
        /// </summary>
        public float GetFloat(string key, float defaultValue = default)
        {
            CheckForLdClientInitialization();

            var userDefault = defaultValue;

            LaunchDarkly.Sdk.EvaluationDetail<float> evaluation = Instance.FloatVariationDetail(key, defaultValue);

            return GetReturnValue(key, userDefault, evaluation);
        }

        /// <summary>
        /// A null evaluated string also takes the error path in GetReturnValue, not only a reason
        /// of kind Error.
        /// </summary>
        public string GetString(string key, string defaultValue = null)
        {
            CheckForLdClientInitialization();

            var userDefault = defaultValue;

            LaunchDarkly.Sdk.EvaluationDetail<string> evaluation = Instance.StringVariationDetail(key, defaultValue);

            return GetReturnValue(key, userDefault, evaluation);
        }

        /// <summary>
        /// The default is serialized to JSON for LaunchDarkly and the result deserialized back to
        /// T; the caller's original object, not a round-tripped copy, is the fallback.
        /// </summary>
        public T GetJson<T>(string key, T defaultValue = default)
        {
            CheckForLdClientInitialization();

            var userDefault = defaultValue;

            //Convert to LdValue object
            var userLdValue = SerializeLDObject(defaultValue);

            //Getting JsonVariationDetail from ld
            LaunchDarkly.Sdk.EvaluationDetail<LaunchDarkly.Sdk.LdValue> evaluation = Instance.JsonVariationDetail(key, userLdValue);

            //DeserializeLDObject
            T deserializeValue = DeserializeLDObject<T>(evaluation.Value, key);

            // Keeps the original variation index and reason so GetReturnValue sees the same error
            // kind; a failed deserialization gives a reference-type T as null, which is handled as
            // an error.
            var typedEvaluation = new LaunchDarkly.Sdk.EvaluationDetail<T>(deserializeValue, evaluation.VariationIndex, evaluation.Reason);

            //get value
            return GetReturnValue(key, userDefault, typedEvaluation);
        }

        /// <summary>
        /// The value's runtime type must be exactly the T of the later getter, since GetReturnValue
        /// unboxes it by cast.
        /// </summary>
        public void SetDefaultValue<T>(string key, T defaultValue)
        {
            if (_defaultValues.ContainsKey(key))
            {
                _defaultValues[key] = defaultValue;
            }
            else
            {
                _defaultValues.Add(key, defaultValue);
            }
        }

        public Task SetOfflineMode(bool isOffline)
        {
            return Instance.SetOfflineAsync(isOffline);
        }

        /// <summary>
        /// Reads the current custom attributes into a fresh dictionary, drops the key and
        /// re-identifies with a user rebuilt from the same key, country and remaining attributes;
        /// an absent key completes at once.
        /// </summary>
        public Task RemoveUserAttribute(string userAttributeKey)
        {
            var dict = Instance.User.GetUserAttributes();
            if (dict.ContainsKey(userAttributeKey))
            {
                dict.Remove(userAttributeKey);
                user = GetUser(Instance.User.Key, Instance.User.Country, dict);
                return Instance.IdentifyAsync(user);
            }

            return Task.CompletedTask;
        }

        public Task AddUserAttribute(string userAttributeKey, string userAttributeValue)
        {
            return AddUserAttributes(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(userAttributeKey, userAttributeValue)
            });
        }

        public Task AddUserAttributes(List<KeyValuePair<string, string>> attribute)
        {
            return AddUserAttributes(attribute, false);
        }

        /// <summary>
        /// Replaces all custom attributes with the given ones and re-identifies even when nothing
        /// differs; a null or empty list does nothing.
        /// </summary>
        public Task OverwriteUserAttributes(List<KeyValuePair<string, string>> attributes)
        {
            return AddUserAttributes(attributes, true);
        }

        #endregion

        #region Private methods

        void OnFlagChanged(object sender, LaunchDarkly.Sdk.Client.Interfaces.FlagValueChangeEvent e)
        {
            var args = new LaunchDarkly.Sdk.Client.Interfaces.FlagValueChangeEvent(
                e.Key,
                e.NewValue,
                e.OldValue,
                e.Deleted
            );

            FlagChanged?.Invoke(this, args);
        }

        void SubscribeOnFlagChangeEvent()
        {
            //Checking if Instance is not null and unsubscribing first to avoid adding more than once  
            if (Instance != null)
            {
                Instance.FlagTracker.FlagValueChanged -= OnFlagChanged;
                Instance.FlagTracker.FlagValueChanged += OnFlagChanged;
            }
        }

        //Common method for both Identify and IdentifyAsync method for SetLdClient 
        private LaunchDarkly.Sdk.Client.LdClient SetLDClient(User user, string mobileKey, bool isReInitLdClientReq)
        {
            // An existing client is re-identified unless re-initialization is requested; otherwise
            // a new client is built with evaluation reasons enabled, so each result carries the
            // Reason that GetReturnValue inspects.
            try
            {
                lock (_createInstanceLock)
                {
                    // Bounds how long Identify or Init blocks the calling thread waiting for
                    // flags.
                    TimeSpan identifyTimeOut = TimeSpan.FromSeconds(5);
                    if (ldClient != null && isReInitLdClientReq == false)
                    {
                        Instance.Identify(user, identifyTimeOut);
                        return ldClient;
                    }

                    var configuration = LaunchDarkly.Sdk.Client.Configuration.Builder(mobileKey)
                        .EvaluationReasons(true)
                        .Build();

                    ldClient?.Dispose();
                    return LaunchDarkly.Sdk.Client.LdClient.Init(configuration, user, identifyTimeOut);
                }
            }
            catch (Exception exp)
            {
                // Any failure returns the current ldClient field unchanged; an exception whose
                // message is exactly "LdClient instance already exists." is not logged.
                if (!exp.Message.Equals("LdClient instance already exists."))
                {
                    if (isReInitLdClientReq)
                        Logger.Error("Unable to Init LdClient  ", exp);
                    else
                        Logger.Error("Unable to Identify LdClient  ", exp);
                }

                return ldClient;
            }
        }

        /// <summary>
        /// Unlike SetLDClient this never replaces an existing client: it only re-identifies it,
        /// creates one only when none exists, and takes no lock.
        /// </summary>
        private async Task<LaunchDarkly.Sdk.Client.LdClient> SetLDClientAsync(User user, string mobileKey)
        {
            try
            {
                if (ldClient != null)
                {
                    await ldClient.IdentifyAsync(user);
                    return ldClient;
                }

                var configuration = LaunchDarkly.Sdk.Client.Configuration.Builder(mobileKey)
                    .EvaluationReasons(true)
                    .Build();

                return await LaunchDarkly.Sdk.Client.LdClient.InitAsync(configuration, user);
            }
            catch (Exception exp)
            {
                if (!exp.Message.Equals("LdClient instance already exists."))
                {
                    if (ldClient == null)
                        Logger.Error("Unable to Init LdClient  ", exp);
                    else
                        Logger.Error("Unable to Identify LdClient  ", exp);
                }

                // there is no way to check if _ldClient is initialized from UI which called Identify,
                // so we have to return _ldclient from this method even though IdentifyAsync, throws error
                return ldClient;
            }
        }

        /// <summary>
        /// The user has a null key and is marked anonymous; it also overwrites the user field.
        /// </summary>
        User GetAnonymousUser(string country, Dictionary<string, string> userAttributes = null)
        {
            // Anonymous users are generally used only for unauthenticated advert cases
            // or when an authentication service is unavailable

            // Include country to determine content strings
            // Include attributes to allow flags on non-key data (ad campaigns)
            var builder = User.Builder((string)null)
                .Anonymous(true)
                .Country(country);

            if (userAttributes != null)
            {
                builder.AddUserAttributes(userAttributes);
            }

            user = builder.Build();

            return user;
        }
        User GetUser(string userID, string country, Dictionary<string, string> userAttributes = null)
        {
            // Include country to determine content strings
            var builder = User.Builder(userID)
                .Country(country);

            if (userAttributes != null)
            {
                builder.AddUserAttributes(userAttributes);
            }

            user = builder.Build();

            return user;
        }

        /// <summary>
        /// Null or empty keys are dropped, and a repeated key whose value differs from the stored
        /// text is appended after a comma; since the stored text is the joined value,
        /// (tier,a),(tier,a),(tier,b) gives "a, b" but (tier,a),(tier,b),(tier,a) gives "a, b, a".
        /// </summary>
        Dictionary<string, string> ManageDuplicateKeys(List<KeyValuePair<string, string>> userAttributes)
        {
            Dictionary<string, string> subAttribute = new Dictionary<string, string>();
            foreach (var attribute in userAttributes)
            {
                if (!string.IsNullOrEmpty(attribute.Key))
                {
                    if (subAttribute.ContainsKey(attribute.Key))
                    {
                        var subValue = subAttribute[attribute.Key];
                        if (subValue != attribute.Value)
                        {
                            subAttribute[attribute.Key] = subValue + ", " + attribute.Value;
                        }
                    }
                    else
                    {
                        subAttribute.Add(attribute.Key, attribute.Value);
                    }
                }
            }

            return subAttribute;
        }

        /// <summary>
        /// On failure logs the key, raw JSON and requested type, then returns default(T) instead of
        /// throwing.
        /// </summary>
        T DeserializeLDObject<T>(LaunchDarkly.Sdk.LdValue value, string key = null)
        {
            var jsonString = value.ToJsonString();

            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch (Exception exp)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(key))
                {
                    data.Add("Key", key);
                }

                data.Add("JsonString", jsonString);
                data.Add("RequestedType", typeof(T).ToString());

                Logger.Error(Uncategorized.DeserializeLDObjectFailure,
                    new Dictionary<string, string>
                    {
                        { "{exception stack}", exp.StackTrace }
                    }, exp, data);

                return default;
            }
        }

        LaunchDarkly.Sdk.LdValue SerializeLDObject<T>(T value)
        {
            if (value != null)
            {
                return LaunchDarkly.Sdk.LdValue.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(value));
            }
            else
            {
                return LaunchDarkly.Sdk.LdValue.Null;
            }
        }

        /// <summary>
        /// Returns the evaluated value unless it is null, the reason text is empty or the reason
        /// kind is Error; a flag-not-found error or any failure while uninitialized then uses a
        /// registered default when one exists, and other cases log an exception with the key and
        /// details and return default(T).
        /// </summary>
        private T GetReturnValue<T>(
            string key,
            T typedUserDefault,
            LaunchDarkly.Sdk.EvaluationDetail<T> evaluation)
        {
            if (evaluation.Value == null || string.IsNullOrEmpty(evaluation.Reason.ToString()) || evaluation.Reason.Kind == LaunchDarkly.Sdk.EvaluationReasonKind.Error)
            {
                //abort or flag not found.
                if (string.IsNullOrEmpty(evaluation.Reason.ToString()))
                {
                    //abort
                    errorMessage = "FeatureFlagService no result returned";
                }
                else if (evaluation.Reason.ErrorKind == LaunchDarkly.Sdk.EvaluationErrorKind.FlagNotFound || !ldClient.Initialized)
                {
                    //flag not found
                    if (_defaultValues.TryGetValue(key, out var globalDefault))
                    {
                        // use the typed parameter if it's non-null, otherwise use the global default
                        T defaultToUse = typedUserDefault;
                        // Only a caller default equal to default(T), such as false, 0 or null,
                        // gives way to the registered one.
                        if (EqualityComparer<T>.Default.Equals(typedUserDefault, default))
                        {
                            try
                            {
                                // The stored object must be exactly T, or null for reference
                                // types; otherwise the failure is logged and the caller's default
                                // is returned.
                                defaultToUse = (T)globalDefault;
                            }
                            catch (Exception exp)
                            {
                                Dictionary<string, object> data = new Dictionary<string, object>
                                {
                                    { "key", key },
                                    { "RequestedType", typeof(T).ToString() },
                                    { "GlobalDefaultType", globalDefault == null ? "null" : globalDefault.GetType().ToString() }
                                };

                                Logger.Error(Uncategorized.CastLDGlobalDefaultKeyFailure,
                                    new Dictionary<string, string>
                                    {
                                        { "{key}", key }
                                    }, exp, data);
                            }
                        }

                        return defaultToUse;
                    }
                    else
                    {
                        //flag not found
                        errorMessage = "FeatureFlagService Flag not found";
                    }
                }
                else
                {
                    //another error
                    errorMessage = "FeatureFlagService : " + evaluation.Reason.ErrorKind;
                }

                //Common error handling block
                var ex = new Exception(errorMessage);
                ex.Data.Add("key", key);
                // A null value leaves only the key in the exception data.
                if (evaluation.Value != null)
                {
                    ex.Data.Add("Value", evaluation.Value);
                    ex.Data.Add("IsDefault", evaluation.IsDefaultValue);

                    if (!string.IsNullOrEmpty(evaluation.Reason.ToString()))
                    {
                        ex.Data.Add("Reason", evaluation.Reason.ToString());
                        ex.Data.Add("Kind", evaluation.Reason.Kind.ToString());
                        ex.Data.Add("ErrorKind", evaluation.Reason.ErrorKind.ToString());
                    }
                }

                Logger.Error("[FeatureFlagService] - error getting value for " + key, ex);

                return default;
            }

            return evaluation.Value;
        }

        /// <summary>
        /// Without overwrite, the caller's list is extended in place with the current attributes
        /// after the new ones, so new (tier,b) over existing tier=a merges to "b, a".
        /// </summary>
        async Task AddUserAttributes(List<KeyValuePair<string, string>> userAttributes, bool overwriteExistingAttributes)
        {
            if (userAttributes == null || userAttributes.Count == 0)
            {
                return;
            }

            var existingUserAttributes = Instance.User.GetUserAttributes();
            if (!overwriteExistingAttributes)
            {
                userAttributes.AddRange(existingUserAttributes);
            }

            Dictionary<string, string> subAttribute = ManageDuplicateKeys(userAttributes);
            // Re-identify is skipped when counts match and every shared key keeps its value;
            // existing tier=a plus new (tier,a) merges back to tier=a and nothing is sent.
            var userAttributeIsDifferent = existingUserAttributes.Count != subAttribute.Count;
            if (!userAttributeIsDifferent)
            {
                foreach (KeyValuePair<string, string> attribute in subAttribute)
                {
                    if (existingUserAttributes.ContainsKey(attribute.Key))
                    {
                        var existingValue = existingUserAttributes[attribute.Key];
                        if (attribute.Value != existingValue)
                        {
                            userAttributeIsDifferent = true;
                            break;
                        }
                    }
                }
            }

            // The rebuilt user keeps the current key and country and gets exactly the merged
            // attributes; overwrite mode always re-identifies.
            if (userAttributeIsDifferent || overwriteExistingAttributes)
            {
                user = GetUser(ldClient.User.Key, ldClient.User.Country, subAttribute);
                await Instance.IdentifyAsync(user);
            }
        }

        #endregion
    }
}
