/*
 * Health platform contract keyed by platform type: availability and connection checks, token
 * refresh and removal, plus a parameterless call that registers and syncs trackers.
 */
using LANBEREX.Docstore.Models;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services
{
    public interface IHealthMonitorService
    {
        Task<bool> RefreshAccessToken(HealthPlatformDevice.PlatformType platformType);

        bool IsAvailable(HealthPlatformDevice.PlatformType platformType);

        Task<bool> IsConnected(HealthPlatformDevice.PlatformType platformType);

        Task RegisterAndSyncTrackers();

        void Remove(HealthPlatformDevice.PlatformType platformType);
    }
}
