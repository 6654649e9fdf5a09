/*
 * Tracks a command whose outcome arrives in two stages: an acceptance reply on the Command Control
 * Point, then later IDD Status notifications. A control point reply that answers the command
 * yields an OperationOnGoing report, or an error report when its response code signals failure.
 * Each status update is compared with two configured operational states to report ongoing or
 * complete, and any other state becomes an error report. Callbacks from other characteristics
 * yield null.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Handles Control Point responses in the control order header instead of solely an error response code.
    /// </summary>
    public class CommandWithOnGoingStatusReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Operational state that, seen in a status update, means the command is still running.
        /// </summary>
        private readonly IddOperationalState _onGoingState;
        /// <summary>
        /// Operational state that means the command has finished; it is checked only after the
        /// ongoing state fails to match.
        /// </summary>
        private readonly IddOperationalState _completionState;

        public CommandWithOnGoingStatusReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config, CCPOpCode command, CCPOpCode expectedResponse, IddOperationalState onGoingState, IddOperationalState completionState) 
        : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort) command, (ushort) expectedResponse, (ushort)CCPOpCode.ResponseCode)
        {
            _onGoingState = onGoingState;
            _completionState = completionState;
        }

        public override IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report = null;

            // Both characteristic IDs are parsed from the configuration strings on each call;
            // notifications from any other characteristic leave the report null.
            if (callback.CharacteristicId == new Guid(_charUuidList.IddCommandControlPointId))
            {
                report = OnControlPoint(callback.Data);
            }
            else if (callback.CharacteristicId == new  Guid(_charUuidList.IddStatusId))
            {
                report = OnStatusUpdate(callback.Data);
            }

            return report;
        }

        public override IIddRequestReport OnControlPoint(byte[] data)
        {
            ControlPointData controlData = _serviceUtil.DecodeControlData(data);
            IIddRequestReport report = null;

            // Unlike the base class, a reply carrying any other opcode is ignored and returns null
            // instead of becoming an error report.
            if (controlData.OpCode == _expectedResponse)
            {
                if (_expectedResponse == (ushort)CCPOpCode.ResponseCode) // error code
                {
                    ResponseCode responseCode = _serviceUtil.DecodeResponseCode(controlData.Operand);
                    
                    // Responses that answer a different command leave the report null, so another
                    // builder can claim them.
                    if (_command == responseCode.RequestOpCode) // expected command
                    {
                        // Success here only means the pump accepted the command, so the report
                        // stays OperationOnGoing and completion is left to the status path.
                        if (responseCode.Value == (ushort)ControlPointResponseCode.Success)
                        {
                            // A failure response code for this command produces an error report
                            // on the control point path.
                            report = new IddRequestReport(IddOperationStatus.OperationOnGoing, data);
                        }
                        else
                        {
                            report = new IddErrorReport(IddOperationStatus.OperationError, data, null, null, default(IddStatusUpdate));
                        }
                    }
                }
                else // success response code
                {
                    // When a dedicated reply opcode is expected, receiving it is enough to report
                    // the command as ongoing; its operand is not examined.
                    report = new IddRequestReport(IddOperationStatus.OperationOnGoing, data);
                }
            }

            return report;
        }

        /// <summary>
        /// Whenever the status of the pump is updated, this method will determine whether the status update corresponds to an ongoing operation or the completion of the operation.
        /// </summary>
        private IIddRequestReport OnStatusUpdate(byte[] data)
        {
            IIddRequestReport builtReport = null;
            IddStatusUpdate statusUpdate = _serviceUtil.DecodeStatusUpdate(data);

            // If both configured states are equal, this branch wins and OperationComplete is never
            // reported.
            if (statusUpdate.OperationalState == _onGoingState) 
            {
                 builtReport = new IddRequestReport(IddOperationStatus.OperationOnGoing, data);
            }
            else if (statusUpdate.OperationalState == _completionState)
            {
                builtReport = new IddRequestReport(IddOperationStatus.OperationComplete, data);
            }

            // An operational state matching neither configured state becomes an error report
            // carrying the decoded status update, so the caller can see what the pump reported.
            if (builtReport == null)
            {
                Console.WriteLine($"{this} OnStatusUpdate | OperationalStatus: {statusUpdate.OperationalState} TherapyState: {statusUpdate.TherapyState} ReservoirStatus: {statusUpdate.ReserviorRemaining}");
                return new IddErrorReport(IddOperationStatus.OperationError, data, null, null, statusUpdate);
            }

            return builtReport;
        }
    }
}
