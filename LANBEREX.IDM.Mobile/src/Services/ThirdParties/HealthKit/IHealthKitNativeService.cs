/*
 * Declares native HealthKit access: an availability check, an asynchronous authorization check,
 * and a sync that returns a HealthKitDataModel.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit
{
    public interface IHealthKitNativeService
    {
        bool IsHealthDataAvailable();
        Task<bool> ValidateAuthorization();
        Task<HealthKitDataModel> Sync();
    }
}
