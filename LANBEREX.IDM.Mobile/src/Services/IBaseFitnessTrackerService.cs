/*
 * Contract for one fitness tracker link: connection check, add and remove, Google Fit device
 * removal, data sync, login, logout and access token refresh.
 */
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services
{
    public interface IBaseFitnessTrackerService
    {
        Task<bool> IsConnected();

        Task Add();

        void Remove();

        Task RemoveGoogleFitRegisteredDeviceAsync();

        Task<LANBEREX.BLE.Mobile.Integration.Devices.DeviceServiceResult> SyncData();

        Task<LANBEREX.Docstore.Models.HealthPlatformMessage> LoginUser();

        Task LogOutAsync();

        Task<bool> RefreshAccessToken();
    }
}
