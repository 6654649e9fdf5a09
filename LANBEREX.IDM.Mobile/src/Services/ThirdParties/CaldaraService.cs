/*
 * Calls the remote user API for the native glucose meter SDK. ProvisionUser creates a user,
 * IsCaldaraUserValid checks a stored user's status, and GetCaldaraUserIdAndMobileToken reads the
 * id and mobile token from provisioning JSON. The base URL, organization id and access token come
 * from app configuration each time they are used.
 */
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Exceptions;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    /// <summary>
    /// REST client for the Caldara organization user API; every URL appends the organization access
    /// token as a query parameter.
    /// </summary>
    public class CaldaraService : ICaldaraService
    {
        private IErrorHandler _logger { get; set; }
        private IRestService _restService { get; set; }

        /// <summary>
        /// Each read locates the config builder and parses the options again, so building one
        /// request URL reads them three times.
        /// </summary>
        private CaldaraOptions _caldaraOptions => IoCRegistry.Locate<IConfigBuilder>()
            .GetAppConfiguration().GetJson<CaldaraOptions>("appconfiguration-caldara-options");

        public CaldaraService(IRestService restService, IErrorHandler logger)
        {
            _restService = restService;
            _logger = logger;
        }

        /// <summary>
        /// Each call sends a freshly generated GUID as uid in the request body.
        /// </summary>
        public Task<string> ProvisionUser()
        {
            // the unique identifier for the user
            var data = new JObject(
                new JProperty("uid", Guid.NewGuid())
            );

            var requestURL = $"{_caldaraOptions.Api.Url}organizations/{_caldaraOptions.OrgId}/users?token={_caldaraOptions.AccessToken}";
            return _restService.Post<string>(requestURL, data, RestOptions.IgnoreFailure);
        }

        /// <summary>
        /// A ResourceNotFoundException gives false, and an HttpRequestException gives true so that
        /// offline sessions keep the stored user. Any other error gives false. Otherwise the user
        /// is valid only when its status is exactly "active".
        /// </summary>
        public async Task<bool> IsCaldaraUserValid(string caldaraUserProvision)
        {
            // The uid comes from the stored provisioning JSON; a blank argument, or JSON without
            // uid, leaves the user path segment empty.
            var uid = ParseUserUId(caldaraUserProvision);
            var getRequest = $"{_caldaraOptions.Api.Url}organizations/" +
                           $"{_caldaraOptions.OrgId}/users/{uid}?token={_caldaraOptions.AccessToken}";

            string userDataJson;
            try
            {
                userDataJson = await _restService.Get<string>(getRequest, RestOptions.DoNotHandleExceptions);
            }
            catch (ResourceNotFoundException resourceException)
            {
                _logger.LogWarning(this, "Deleted caldara user detected", resourceException);
                return false;
            }
            catch (HttpRequestException httpRequestException)
            {
                // When there is no internet, we assume the stored user is valid
                // so we do not have to create a new user on every session.
                // This could change in the future depending on UX preference when there is no internet
                _logger.LogWarning(this, "Failure to hit caldara endpoint", httpRequestException);
                return true;
            }
            catch (Exception exception)
            {
                _logger.LogError(this, "Failure trying to retrieve caldara user data", exception);
                return false;
            }

            return IsUserValid(userDataJson);
        }

        /// <summary>
        /// Blank input gives two empty strings. Otherwise the input must be JSON, since
        /// JObject.Parse throws on anything else, and a missing id or a missing token under mobile
        /// becomes an empty string.
        /// </summary>
        public (string caldaraUserId, string talreDexUserToken) GetCaldaraUserIdAndMobileToken(string userProvisionData)
        {
            if (string.IsNullOrWhiteSpace(userProvisionData))
            {
                return (string.Empty, string.Empty);
            }

            var caldaraProvisionResponse = JObject.Parse(userProvisionData);
            var caldaraUserId = (string)caldaraProvisionResponse["id"] ?? string.Empty;
            var talreDexUserToken = (string)caldaraProvisionResponse["mobile"]["token"] ?? string.Empty;
            return (caldaraUserId, talreDexUserToken);
        }

        private string ParseUserUId(string userProvisionData)
        {
            if (string.IsNullOrWhiteSpace(userProvisionData))
            {
                return string.Empty;
            }

            return (string)JObject.Parse(userProvisionData)["uid"] ?? string.Empty;
        }

        /// <summary>
        /// Compares the status field ordinally and case-sensitively, so "Active" or a missing
        /// status gives false.
        /// </summary>
        private bool IsUserValid(string storedCaldaraUserData)
        {
            if (string.IsNullOrEmpty(storedCaldaraUserData))
            {
                return false;
            }

            var jObject = JObject.Parse(storedCaldaraUserData);
            var status = (string)jObject["status"] ?? string.Empty;
            return status.Equals("active");
        }
    }
}
