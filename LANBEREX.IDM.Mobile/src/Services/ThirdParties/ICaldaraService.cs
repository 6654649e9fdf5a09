/*
 * Remote user operations: provisioning, reading the id and token from provisioning data, and
 * checking validity.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public interface ICaldaraService
    {
        Task<string> ProvisionUser();
        (string caldaraUserId, string talreDexUserToken) GetCaldaraUserIdAndMobileToken(string userProvisionData);
        Task<bool> IsCaldaraUserValid(string caldaraUserId);
    }
}
