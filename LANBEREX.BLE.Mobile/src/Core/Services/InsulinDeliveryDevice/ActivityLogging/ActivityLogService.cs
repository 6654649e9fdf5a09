using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using Errors = LANBEREX.BLE.Mobile.Logging.Errors;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging
{
    public class ActivityLogService : IActivityLogService
    {
        private readonly IIDDDeviceFactory _iddDeviceFactory;

        public ActivityLogService(IIDDDeviceFactory iddDeviceFactory)
        {
            _iddDeviceFactory = iddDeviceFactory;
        }

        /// <summary>
        /// Any Idd specific data to track gets queued here is a loosely  coupled manner.   This is a workflow
        /// that gets called by parts of the app layer instead of the other approach of dispatching log events.
        /// </summary>
        /// <returns>The activity async.</returns>
        /// <param name="iddOperation">Event to log</param>
        public Task<bool> LogActivity(IDDOperationLog iddOperation)
        {
            // no activity log?   die
            if (iddOperation == null)
            {
                return Task.FromResult(false);
            }

            // get the idd device
            var iddDevice = _iddDeviceFactory.GetCurrentDevice();

            // if there is no current device, PUNT!
            if (iddDevice == null)
            {
                return Task.FromResult(false);
            }

            // log the activity for this time/event to the device document
            try
            {
                // The entry is added before saving; if the save then fails, it stays on the
                // in-memory device.
                iddDevice.LogActivity(iddOperation);
            }
            catch (System.Exception ex)
            {
                BleLogger.Error(Errors.Services.SaveActivityLogEventFailure, e: ex);
                return Task.FromResult(false);
            }

            // save the idd changes *NOTE* watch out for race conditions here if you choose
            // to protect the device document with a lock when actively logging data.
            return iddDevice.SaveDeviceDocument();
        }
    }
}
