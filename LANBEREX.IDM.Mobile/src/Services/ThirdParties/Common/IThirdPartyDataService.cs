/*
 * Declares saving a batch of readings from one HealthPlatformDevice source, with a bool result.
 */
using LANBEREX.Docstore.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    public interface IThirdPartyDataService
    {
        Task<bool> SaveThirdPartyReadings(List<HealthPlatformDataModel> readings, HealthPlatformDevice source);
    }
}
