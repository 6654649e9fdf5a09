/*
 * Sends JSON or form-encoded HTTP requests and turns their responses into typed results, either
 * returning default or throwing depending on RestOptions flags. Every public Get, Post, Put and
 * Delete overload funnels into the headers-taking DoHttp, either directly or through one of two
 * DoHttp overloads that first build the Authorization header from Options or from a passed key.
 * That DoHttp checks connectivity and builds the request message. It sends the request through a
 * client from the located factory and resends failed status codes up to Options.RequestRetry
 * times. It then maps failures onto a returned default, a report through OnServiceRequestFailure,
 * or a thrown exception. Each in-flight request registers its CancellationTokenSource in a
 * lock-guarded set, so OnServiceFailure can cancel all pending requests at once before notifying
 * the error handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Exceptions;
using LANBEREX.IDM.Mobile.Exceptions;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Net
{
    public class RestService : DataServiceBase, IRestService
    {
        private static readonly string APPLICATION_JSON = "application/json";
        private static readonly string AUTHORIZATION_HEADER = "Authorization";
        private static readonly string USER_AGENT = "User-Agent";

        /// <summary>
        /// Key under which a failed response's status code is stored in the exception's Data; the
        /// entry is copied onto the typed exception thrown when DoNotHandleExceptions is set.
        /// </summary>
        private const string StatusCodeKey = "Status Code";

        /// <summary>
        /// Key for the raw error body read from a failed response, stored and copied the same way
        /// as the status code.
        /// </summary>
        private const string ParsedResponseKey = "Parsed Response";

        /// <summary>
        /// Resolved from the IoC registry on every access rather than held in a field, so each
        /// request asks the registry for the factory anew.
        /// </summary>
        private Common.Mobile.Core.Services.Factories.IHttpClientFactory httpClientFactory =>
            IoCRegistry.Locate<Common.Mobile.Core.Services.Factories.IHttpClientFactory>();
        /// <summary>
        /// Guards every read and write of the active token set, which is touched both by concurrent
        /// DoHttp calls and by OnServiceFailure.
        /// </summary>
        private readonly object _ActiveCancellationTokenLock = new object();

        private ISet<CancellationTokenSource> ActiveCancellationTokens => _ActiveCancellationTokens;
        /// <summary>
        /// Holds the token source of each request still in flight; DoHttp adds it before sending
        /// and removes it in its finally block, and OnServiceFailure cancels and clears whatever
        /// remains.
        /// </summary>
        private readonly ISet<CancellationTokenSource> _ActiveCancellationTokens =
            new HashSet<CancellationTokenSource>();

        public RestService() { }

        /// <summary>
        /// Uses the Authorization value from Options when one is set; with the default
        /// IgnoreFailure option any failure yields default(T) instead of an exception.
        /// </summary>
        public Task<T> Get<T>(string url, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            return DoHttp<T>(HttpMethod.Get, url, false, option: option, timeout: timeout);
        }

        /// <summary>
        /// Sends the passed key as the Authorization header instead of the one in Options; a null
        /// or empty key sends no Authorization header at all.
        /// </summary>
        public Task<T> Get<T>(string url, string authKey, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            return DoHttp<T>(HttpMethod.Get, url, false, authKey: authKey, option: option, timeout: timeout);
        }

        /// <summary>
        /// Appends the query string built from queryParams to url and then sends it like the plain
        /// Get, with the Authorization value from Options.
        /// </summary>
        public Task<T> Get<T>(string url, IDictionary<string, string> queryParams, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            return Get<T>(url + BuildQueryString(queryParams, false), option, timeout);
        }

        /// <summary>
        /// No timeout is passed, so the request falls back to the 100 second default set in DoHttp.
        /// </summary>
        public async Task<T> Post<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure)
        {
            return await Post<T>(url, data, false, option: option);
        }

        /// <summary>
        /// When isForm is true, data is sent only if it is an IDictionary&lt;string, string&gt;;
        /// any other object leaves the request without a body, and the result is always default(T)
        /// because form responses are not parsed.
        /// </summary>
        public async Task<T> Post<T>(string url, object data, bool isForm, RestOptions option = RestOptions.IgnoreFailure)
        {
            return await DoHttp<T>(HttpMethod.Post, url, isForm: isForm, data: data, option: option);
        }

        public async Task<T> Put<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure)
        {
            return await DoHttp<T>(HttpMethod.Put, url, isForm: false, data: data, option: option);
        }

        /// <summary>
        /// Copies headers before adding Authorization, so the caller's dictionary is left
        /// unchanged; if the caller already supplied an Authorization key while
        /// addAuthorizationHeader is true and Options.Authorization is set, Dictionary.Add throws
        /// ArgumentException before anything is sent.
        /// </summary>
        public async Task<T> Put<T>(string url, object data, Dictionary<string, string> headers, bool addAuthorizationHeader, RestOptions option = RestOptions.IgnoreFailure)
        {
            var newHeaders = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();

            if (addAuthorizationHeader)
            {
                if (Options?.Authorization != null)
                {
                    newHeaders.Add(AUTHORIZATION_HEADER, Options.Authorization);
                }
            }

            return await DoHttp<T>(HttpMethod.Put, url, false, newHeaders, data: data, option: option);
        }

        public async Task<T> Delete<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure)
        {
            return await DoHttp<T>(HttpMethod.Delete, url, isForm: false, data: data, option: option);
        }

        /// <summary>
        /// The headers go out as given; no Authorization value from Options is added on this path.
        /// </summary>
        public async Task<T> Delete<T>(string url, object data, Dictionary<string, string> headers, RestOptions option = RestOptions.IgnoreFailure)
        {
            return await DoHttp<T>(HttpMethod.Delete, url, isForm: false, headers, data: data, option: option);
        }

        /// <summary>
        /// Adds an Authorization entry only when Options.Authorization is non-null, then delegates
        /// to the headers-taking overload.
        /// </summary>
        private async Task<T> DoHttp<T>(HttpMethod method, string url, bool isForm, object data = null, int retry = 1, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            var headers = new Dictionary<string, string>();

            if (Options?.Authorization != null)
            {
                headers.Add(AUTHORIZATION_HEADER, Options?.Authorization);
            }

            return await DoHttp<T>(method, url, isForm, headers, data, retry, option, timeout);
        }

        private async Task<T> DoHttp<T>(HttpMethod method, string url, bool isForm, string authKey, object data = null, int retry = 1, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            var headers = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(authKey))
            {
                headers.Add(AUTHORIZATION_HEADER, authKey);
            }

            return await DoHttp<T>(method, url, isForm, headers, data, retry, option, timeout);
        }

        /// <summary>
        /// The retry parameter counts extra attempts after platform I/O or SSL exceptions, separate
        /// from the status-code resends driven by Options.RequestRetry. With the default of 1, a
        /// first Java.IO failure triggers one recursive call with retry 0, and a second such
        /// failure is then handled as a generic network error.
        /// </summary>
        private async Task<T> DoHttp<T>(HttpMethod method, string url, bool isForm, Dictionary<string, string> headers, object data = null, int retry = 1, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = default)
        {
            var shouldRetry = false;
            var retryCount = 0; // for reporting to our error-logging service

            // Without connectivity nothing is sent: ignored services and IgnoreFailure calls get
            // default(T), and all others report the failure unless DoNotHandleExceptions is set,
            // then throw NetworkUnavailableException.
            if (!ConnectivityService.IsConnected)
            {
                if (IsIgnoredService(url) || option.HasFlag(RestOptions.IgnoreFailure))
                {
                    // if request is not for the backend service and we can't connect, barf and return; retry isn't going to help.
                    return default;
                }
                else
                {
                    var noConnEx = new NetworkUnavailableException($"No active internet connection available, cannot access {url}");
                    if (!option.HasFlag(RestOptions.DoNotHandleExceptions))
                    {
                        OnServiceRequestFailure(method.Method, url, typeof(T), noConnEx, 0, null, null);
                    }
                    throw noConnEx;
                }
            }

            HttpResponseMessage response = null;

            HttpRequestMessage request;
            // Form requests take data only as a string dictionary and are built without the
            // headers dictionary, so they carry neither Authorization nor User-Agent.
            if (!isForm)
            {
                request = BuildRequestMessageJson(method, url, data != null ? data : null, headers);
            }
            else
            {
                request = BuildRequestMessageForm(method, url, data != null ? data as IDictionary<string, string> : null);
            }

            // Requests whose URL contains this text are logged neither here nor when the response
            // arrives.
            if (!url.Contains("amplitude"))
            {
                if (data == null)
                {
                    Logging.Info($"Action {method} to {url}");
                }
                else
                {
                    // The whole request body is serialized into the log, including every field it
                    // carries.
                    var serializedRequestData = JsonConvert.SerializeObject(data, Formatting.Indented);
                    Logging.Info($"Action {method} to {url} with \n {serializedRequestData}");
                }
            }

            var cancellationTokenSource = default(CancellationTokenSource);

            try
            {
                cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;

                lock (_ActiveCancellationTokenLock)
                {
                    ActiveCancellationTokens.Add(cancellationTokenSource);
                }

                //Setting a default timeout of 100sec
                if (!timeout.HasValue)
                {
                    timeout = TimeSpan.FromSeconds(100);
                }

                //Getting http client from factory. Will create a client if not available with the passed timeout or will return an existing one
                var HttpClient = httpClientFactory.GetHttpClient(timeout);

                // HttpClient reports its own timeout as a TaskCanceledException, which the
                // OperationCanceledException handler below catches along with cancellations from
                // OnServiceFailure.
                response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    // Resends while the status is unsuccessful, at most Options.RequestRetry extra
                    // times. For example, with RequestRetry 3 and four failed sends the loop stops
                    // with retryCount 3; if the first resend succeeds it stops with retryCount 1.
                    for (var requestRetry = this.Options.RequestRetry; requestRetry > 0 && !response.IsSuccessStatusCode; requestRetry--)
                    {
                        if (!isForm)
                        {
                            // A fresh HttpRequestMessage is built for each resend because
                            // HttpClient refuses to send the same message instance twice.
                            request = BuildRequestMessageJson(method, url, data != null ? data : null, headers);
                        }
                        else
                        {
                            request = BuildRequestMessageForm(method, url, data != null ? data as IDictionary<string, string> : null);
                        }

                        response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

                        Logging.Debug("[RestService] - Entering lock, retry request, DoHttp");
                        lock (_ActiveCancellationTokenLock)
                        {
                            ActiveCancellationTokens.Remove(cancellationTokenSource);
                            cancellationTokenSource.Dispose();
                        };
                        Logging.Debug("[RestService] - Exiting lock, retry request, DoHttp");

                        ++retryCount;
                    }
                }

                // Removing and disposing right after sending keeps a finished request out of the
                // set that OnServiceFailure would cancel.
                lock (_ActiveCancellationTokenLock)
                {
                    ActiveCancellationTokens.Remove(cancellationTokenSource);
                    cancellationTokenSource.Dispose();
                };

                if (!url.Contains("amplitude"))
                {
                    Logging.Info($"{method.Method} RESPONSE: {response.StatusCode} [{url}]");
                }

                // A failed status is turned into an HttpRequestException thrown inside this try,
                // so it lands in the HttpRequestException handler below just like a transport
                // error.
                if (!response.IsSuccessStatusCode)
                {
                    var e = new HttpRequestException();

                    if (response != null)
                    {
                        e.Data.Add(StatusCodeKey, response.StatusCode);
                        LogWarning($"{StatusCodeKey}: {response.StatusCode}");

                        if (response.Content != null)
                        {
                            try
                            {
                                // the back-end API doesn't really use HTTP return codes for handling failures, so parse the returned JSON response.
                                var errorResponse = await GetErrorResponse(response);
                                if (!string.IsNullOrWhiteSpace(errorResponse))
                                {
                                    LogWarning($"Parsed Response: {errorResponse}");
                                    e.Data.Add(ParsedResponseKey, errorResponse);
                                }
                            }
                            catch (Exception ex)
                            {
                                // this is OK we don't know why we failed. JSON may be malformed.
                                LogWarning($"Could not parse error response data or add it to exception data.", ex);
                            }

                            response.Dispose();
                        }
                    }

                    throw e;
                }

                // Strings get the raw body and other types are deserialized; form requests skip
                // both and return default(T) even on success.
                if (typeof(T) == typeof(string) && !isForm)
                {
                    return (T)(object)await response.Content.ReadAsStringAsync();
                }
                else if (!isForm)
                {
                    return await ParseResponse<T>(response);
                }

                return default(T);
            }
            catch (OperationCanceledException e)
            {
                // Ignored services and IgnoreFailure calls swallow cancellations and timeouts;
                // otherwise OnOperationCancelled is called and the exception is rethrown.
                if (IsIgnoredService(url) || option.HasFlag(RestOptions.IgnoreFailure))
                {
                    return default(T);
                }
                else
                {
                    OnOperationCancelled(method.Method, url, typeof(T), e);
                    throw e;
                }
            }

            catch (HttpRequestException hex)
            {
                // we didn't get HTTP code 200 as a response.
                var message = $"Unsuccessful {method.Method} against {url}";

                // IgnoreFailure or an ignored service returns default(T) after logging a warning;
                // LogFailure logs at error level instead; with neither flag set, nothing is logged
                // here.
                var isIgnoredService = IsIgnoredService(url);
                var shouldIgnoreException = isIgnoredService || option.HasFlag(RestOptions.IgnoreFailure);
                var logExceptions = option.HasFlag(RestOptions.LogFailure);
                if (shouldIgnoreException || logExceptions)
                {
                    if (logExceptions)
                    {
                        LogError(message, hex);
                    }
                    else
                    {
                        LogWarning(message, hex);

                    }
                    if (shouldIgnoreException)
                    {
                        return default(T);
                    }
                }

                // Failures are reported for non-ignored services unless DoNotHandleExceptions is
                // set. When neither IgnoreFailure nor DoNotHandleExceptions applies, the handler
                // ends without throwing, and the method returns default(T) after reporting.
                if (!isIgnoredService && !option.HasFlag(RestOptions.DoNotHandleExceptions))
                {
                    OnServiceRequestFailure(method.Method, url, typeof(T), hex, retryCount, request, response);
                }

                // DoNotHandleExceptions is tested as a flag and throws in any combination.
                if (option == RestOptions.DoNotHandleExceptions || option.HasFlag(RestOptions.DoNotHandleExceptions))
                {
                    Exception ex;

                    // Maps the status onto a typed exception: a 404 becomes
                    // ResourceNotFoundException, and 301, 410, 500 and 503 all become
                    // ServiceUnavailableException. A null response, as when SendAsync itself threw
                    // on the first send, falls to the default case.
                    switch (response?.StatusCode)
                    {
                        case HttpStatusCode.BadRequest:
                            ex = new BadRequestException(message, hex);
                            break;
                        case HttpStatusCode.Moved:
                        case HttpStatusCode.Gone:
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.ServiceUnavailable:
                            ex = new ServiceUnavailableException(message, hex);
                            break;
                        case HttpStatusCode.NotFound:
                            ex = new ResourceNotFoundException(message, hex);
                            break;
                        case HttpStatusCode.Forbidden:
                            ex = new ServiceAuthorizationException(message, hex);
                            break;
                        case HttpStatusCode.Unauthorized:
                            ex = new UnauthorizedException(message, hex);
                            break;
                        case HttpStatusCode.NotAcceptable:
                            ex = new NotAcceptableException(message, hex);
                            break;
                        default:
                            ex = new HttpRequestException(message, hex);
                            break;
                    }

                    // Copies Data entries such as the status code and parsed error body, so
                    // callers can read them from the typed exception.
                    if ((hex.Data?.Count ?? 0) > 0)
                    {
                        foreach (var key in hex.Data.Keys)
                        {
                            ex.Data.Add(key, hex.Data[key]);
                        }
                    }

                    throw ex;
                }
            }
            catch (WebException webEx)
            {
                Logging.Warn("[System.Net.WebException] Unsuccessful " + method.Method + " against " + url);
                // With IgnoreFailure or an ignored service the WebException is only logged, and
                // the method returns default(T).
                if (!IsIgnoredService(url) && !option.HasFlag(RestOptions.IgnoreFailure))
                {
                    if (!option.HasFlag(RestOptions.DoNotHandleExceptions))
                    {
                        OnServiceRequestFailure(method.Method, url, typeof(T), webEx, retryCount, request, response);
                    }
                    throw;
                }
            }
            catch (Exception e)
            {
                // Platform I/O and SSL failures are recognised by type name, since those types are
                // not referenced here. The request is retried below while retries are left; the
                // last failure is handled like any other network failure.
                if ((e.GetType().FullName.Contains("Java.IO") || e.GetType().FullName.Contains("SSLException")) && retry > 0)
                {
                    shouldRetry = true;
                }
                else
                {
                    // Generic network exception.
                    if (IsIgnoredService(url) || option.HasFlag(RestOptions.IgnoreFailure))
                    {
                        // if we have a connection but can't connect to the backend service for some reason, barf and return; retry isn't going to help.
                        Logging.Warn("Unsuccessful " + method.Method + " against " + url);
                        return default(T);
                    }
                    else
                    {
                        if (!option.HasFlag(RestOptions.DoNotHandleExceptions))
                        {
                            OnServiceRequestFailure(method.Method, url, typeof(T), e, retryCount, request, response);
                        }
                        // Wraps every other exception in an HttpRequestException that keeps the
                        // original as its inner exception, so callers see one type for transport
                        // failures.
                        throw new HttpRequestException($"Unsuccessful {method.Method} against {url}", e);
                    }
                }
            }
            finally
            {
                // The finally block runs on every exit path, so a source leaves the set even when
                // an exception escapes; Remove does nothing if the source was already taken out
                // above or cleared by OnServiceFailure.
                if (cancellationTokenSource != null)
                {
                    lock (_ActiveCancellationTokenLock)
                    {
                        ActiveCancellationTokens.Remove(cancellationTokenSource);
                    }
                }
            }

            // Reached only when a handler neither returned nor threw. A platform I/O or SSL
            // failure with retries left resends the whole request with one retry fewer; anything
            // else returns default(T).
            if (shouldRetry && retry > 0)
            {
                return await DoHttp<T>(method, url, isForm, headers, data, retry - 1, option, timeout);
            }
            else
            {
                return default(T);
            }
        }

        private bool IsIgnoredService(string url)
        {
            // Matching is case-insensitive and by substring anywhere in the URL, including host,
            // path and query.
            return url.ToLowerInvariant().Contains("serviceman");
        }

        private async Task<T> ParseResponse<T>(HttpResponseMessage response)
        {
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // Deserialize comes from the base class; the stream is disposed once it returns.
                return Deserialize<T>(stream);
            }
        }

        private async Task<string> GetErrorResponse(HttpResponseMessage response)
        {
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                using (var reader = new StreamReader(stream))
                {
                    // Reads the whole body as text, decoded as UTF-8 unless a byte order mark
                    // indicates another encoding.
                    return reader.ReadToEnd();
                }
            }
        }

        private HttpRequestMessage BuildRequestMessageJson(HttpMethod method, string url, object data, Dictionary<string, string> headers)
        {
            // With null data the request has no body and no Content-Type.
            var content = data != null ? new StringContent(Serialize(data), Encoding.UTF8, APPLICATION_JSON) : null;

            var orig = Serialize(data);

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(url),
                Content = content
            };

            if (headers != null)
            {
                foreach (var kvp in headers)
                {
                    // Headers.Add validates names and values and throws on a malformed one, or on
                    // a content header such as Content-Type placed in this dictionary.
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            var userAgent = GetUserAgent();

            // TryAddWithoutValidation accepts the user agent string even when it does not fit the
            // strict User-Agent grammar, and never throws.
            request.Headers.TryAddWithoutValidation(USER_AGENT, userAgent);

            return request;
        }

        private HttpRequestMessage BuildRequestMessageForm(HttpMethod method, string url, IDictionary<string, string> data)
        {
            // FormUrlEncodedContent encodes each key and value and sets the
            // application/x-www-form-urlencoded content type.
            var content = data != null ? new FormUrlEncodedContent(data) : null;

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(url),
                Content = content
            };

            return request;
        }

        /// <summary>
        /// Runs on a fatal service failure: it cancels every pending request under the lock,
        /// empties the set, and then notifies errorHandler outside the lock. The cancelled requests
        /// then surface in their own DoHttp calls as OperationCanceledException.
        /// </summary>
        protected override void OnServiceFailure(Exception e)
        {
            Logging.Info("[RestService] - Entering lock, OnServiceFailure");

            lock (_ActiveCancellationTokenLock)
            {
                if (ActiveCancellationTokens == null || ActiveCancellationTokens.Count == 0)
                {
                    Logging.Info("*********** Fatal Service Access Error *********** \n No HTTP request(s) is/are pending. Nothing was cancelled \n **************************************************");
                }
                else
                {
                    Logging.Info($"*********** Fatal Service Access Error *********** \n Cancelling {ActiveCancellationTokens.Count} active HTTP request(s). \n **************************************************");
                    foreach (var cancellationTokenSource in ActiveCancellationTokens)
                    {
                        try
                        {
                            // Sources already cancelled are skipped so they are not cancelled or
                            // disposed twice.
                            if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
                            {
                                // Cancelling also disposes the request and the response.
                                cancellationTokenSource.Cancel();
                                cancellationTokenSource.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one source is logged and the loop goes on, so the
                            // remaining sources are still cancelled.
                            LogError("Error while cancelling/Disposing cancellation token", ex);
                        }
                    }
                    // Clearing happens after the loop because the set must not be modified while
                    // it is being enumerated.
                    ActiveCancellationTokens.Clear();
                }
            }
            Logging.Info("[RestService] - Exiting lock, OnServiceFailure");

            errorHandler?.OnServiceUnavailable(e);
        }
    }
}
