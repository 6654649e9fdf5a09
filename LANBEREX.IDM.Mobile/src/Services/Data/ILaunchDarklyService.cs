/*
 * Declares a fetch of outage default values, typed by the caller, from a base URL using an auth
 * key.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface ILaunchDarklyService
    {
        Task<LdMobileDefaultValues> GetLaunchDarklyOutageValue<LdMobileDefaultValues>(string baseUrl, string ldDefaultAuthKey);
    }
}
