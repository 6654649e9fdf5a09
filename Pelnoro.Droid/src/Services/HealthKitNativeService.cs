/*
 * Reports health data as unavailable and authorization as not granted, and Sync returns an empty
 * model without any platform call.
 */
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using System.Threading.Tasks;

namespace Pelnoro.Droid.Services
{
	public class HealthKitNativeService : IHealthKitNativeService
	{
		public bool IsHealthDataAvailable()
		{
			return false;
		}

		public Task<HealthKitDataModel> Sync()
		{
			return Task.FromResult(new HealthKitDataModel()
			{
			});
		}

		public Task<bool> ValidateAuthorization()
		{
			return Task.FromResult(false);
		}
	}
}
