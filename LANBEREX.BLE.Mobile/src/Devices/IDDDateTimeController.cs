/*
 * Sets and reads the device clock through a current-time object made by the device factory, one
 * synchronous call at a time. Each call goes ahead only when the base readiness check reports
 * Ready. It then records its command on the shared current action and marks it Pending. Once the
 * device call returns, it marks the action Complete, or Error on a failed write, and resets the
 * controller so the next command can start.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDDateTimeController : IDDController, IIDDDateTimeController
    {
        private readonly string TAG = "IDDDateTimeController";

        public IDDDateTimeController(IIDDControllerDocumentFactory controllerDocumentFactory,
            IIDDDeviceFactory deviceFactory, 
            IIDDService iddDataService,
            IIDDControllerAction action, IActivityLogService activityLogService)
            : base(controllerDocumentFactory,
                  deviceFactory,
                  iddDataService,
                  action,
                  activityLogService) {}
        
        /// <summary>
        /// Returns the readiness status unchanged when it is not Ready. Otherwise it returns
        /// Success if the write reported true and Busy if it reported false. The controller is
        /// reset in both outcomes, so a failed write does not leave the command pending.
        /// </summary>
        public IDDControllerStatus SetCurrentTime(DateTimeOffset dateTime)
        {
            var status = IsControllerReady;
            if (status == IDDControllerStatus.Ready)
            {
                SetControllerCommand(IDDCommand.SetCurrentTime);
                CurrentAction.State = IDDCommandState.Pending;

                // The caller's instant is converted to the local offset, as the clock time is
                // written without its offset.
                if (_iddDeviceFactory.CreateCurrentTime()
                    .WriteCurrentTime(dateTime.ToLocalTime()))
                {
                    status = IDDControllerStatus.Success;
                    CurrentAction.State = IDDCommandState.Complete;
                }
                else
                {
                    CurrentAction.State = IDDCommandState.Error;
                    status = IDDControllerStatus.Busy;
                }
                ControllerReset();
            }
            return status;
        }

        public DateTimeOffset GetCurrentTime()
        {
            // When the controller is not Ready, no read happens and the caller gets this default
            // DateTimeOffset (year 1, zero offset) instead of an exception.
            var returnVal = new DateTimeOffset();
            
            if (IsControllerReady == IDDControllerStatus.Ready)
            {
                SetControllerCommand(IDDCommand.GetCurrentTime);
                CurrentAction.State = IDDCommandState.Pending;

                returnVal = _iddDeviceFactory.CreateCurrentTime()
                    .ReadCurrentTime();
                CurrentAction.State = IDDCommandState.Complete;
                ControllerReset();
            }
            
            return returnVal;
        }
    }
}
