/*
 * Declares the HealthKit service steps: initialization, and connect and sync, both of which return
 * a HealthPlatformMessage.
 */
using LANBEREX.Docstore.Models;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit
{
    public interface IHealthKitService
    {
        Task Initialize();
        Task<HealthPlatformMessage> Connect();
        Task<HealthPlatformMessage> Sync();
    }
}
