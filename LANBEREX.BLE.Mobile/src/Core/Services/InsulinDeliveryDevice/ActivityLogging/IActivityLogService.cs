/*
 * Asynchronously records one insulin delivery operation in an activity log and reports success as
 * a boolean.
 */
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging
{
    public interface IActivityLogService
    {
		Task<bool> LogActivity (IDDOperationLog iddOperation);
    }
}
