/*
 * Declares a generic HTTP client that returns a T for GET, POST, PUT and DELETE, with overloads
 * for auth keys, query parameters, form posts and custom headers. Every method takes a RestOptions
 * value that defaults to IgnoreFailure, and the GET methods also take an optional timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Net
{
    public interface IRestService
    {
        Task<T> Get<T>(string url, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = null);
        Task<T> Get<T>(string url, string authKey, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = null);
        Task<T> Get<T>(string url, IDictionary<string, string> queryParams, RestOptions option = RestOptions.IgnoreFailure, TimeSpan? timeout = null);
        Task<T> Post<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure);
        Task<T> Post<T>(string url, object data, bool isForm, RestOptions option = RestOptions.IgnoreFailure);
        Task<T> Put<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure);
        /// <summary>
        /// addAuthorizationHeader defaults to true.
        /// </summary>
        Task<T> Put<T>(string url, object data, Dictionary<string, string> headers, bool addAuthorizationHeader = true, RestOptions option = RestOptions.IgnoreFailure);
        Task<T> Delete<T>(string url, object data, RestOptions option = RestOptions.IgnoreFailure);
        Task<T> Delete<T>(string url, object data, Dictionary<string, string> headers, RestOptions option = RestOptions.IgnoreFailure);
    }

    /// <summary>
    /// Flags enum, so values combine bitwise: IgnoreAndLogFailure is IgnoreFailure | LogFailure (1
    /// | 2 = 3). DoNotHandleExceptions uses its own bit, 4, so it can be combined with any of them.
    /// </summary>
    [Flags]
    public enum RestOptions
    {
        None = 0,
        IgnoreFailure = 1,
        LogFailure = 2,
        IgnoreAndLogFailure = 3,
        DoNotHandleExceptions = 4
    }
}
