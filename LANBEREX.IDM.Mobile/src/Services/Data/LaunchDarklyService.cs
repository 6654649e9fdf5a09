/*
 * Fetches fallback LaunchDarkly default values from the service manager endpoint at the given base
 * URL.
 */
using LANBEREX.IDM.Mobile.Services.Net;
using System;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class LaunchDarklyService : ServiceBase, ILaunchDarklyService
    {
        private const string EndPoint = "/servicemanager/getLdDefaultValues";

        public async Task<LdMobileDefaultValues> GetLaunchDarklyOutageValue<LdMobileDefaultValues>(string baseUrl, string ldDefaultAuthKey)
        {   
            // If the request throws, the result stays at default, which is null when the type
            // argument is a reference type.
            LdMobileDefaultValues ldMobileDefaultValues = default(LdMobileDefaultValues);
            try
            {
                ldMobileDefaultValues = await RestService.Get<LdMobileDefaultValues>(baseUrl + EndPoint, ldDefaultAuthKey, RestOptions.IgnoreAndLogFailure);
            }
            catch (Exception ex)
            {
                LogError("Unable to get LdDefaultValues", ex);
            }
            return ldMobileDefaultValues;
        }
    }
}
