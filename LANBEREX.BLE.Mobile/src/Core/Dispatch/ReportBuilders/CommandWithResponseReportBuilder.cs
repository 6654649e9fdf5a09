/*
 * Turns Command Control Point notifications into request reports for a single command. The
 * constructor fixes the command opcode, the reply opcode that signals success and the generic
 * response-code opcode. BuildReportFromCallback filters callbacks by characteristic and hands the
 * bytes to OnControlPoint. OnControlPoint either completes at once or defers to
 * HandleResponseCode, where a null result means the reply belonged to another command. Derived
 * builders reuse this flow by overriding OnControlPoint or BuildReportFromCallback.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Base report builder for command set reports ( characteristics with a response other than a status update )
    /// 
    /// Start Bolus
    /// Cancel Bolus
    /// etc
    /// </summary>
    public abstract class CommandWithResponseReportBuilder : IIddUpdateReportBuilder
    {
        /// <summary>
        /// Opcode of the reply that signals success; when it equals the error response code,
        /// success must instead be read from the response code value.
        /// </summary>
        protected readonly ushort _expectedResponse;
        /// <summary>
        /// Opcode of the request this builder tracks, matched against the request opcode echoed
        /// inside response code replies.
        /// </summary>
        protected readonly ushort _command;
        protected readonly ushort _errorResponseCode;
        /// <summary>
        /// Parsed once here, so a malformed ID string makes the constructor throw rather than each
        /// callback.
        /// </summary>
        protected readonly Guid _characteristicUuid; 

        protected readonly CharacteristicOptions _charUuidList;
        protected readonly IddConfiguration _config;
        protected readonly IInsulinServiceUtil _serviceUtil;
        
        public CommandWithResponseReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config, string characteristicUuid, ushort command, ushort expectedResponse, ushort errorResponseCode)
        {
            _serviceUtil = serviceUtil;
            _config = config;
            _characteristicUuid = new Guid(characteristicUuid);
           
            _charUuidList = _config.CharacteristicOptions;

            _command = command;
            _expectedResponse = expectedResponse;
            _errorResponseCode = errorResponseCode; // error response code to prevent the default " = 0" from being parsed into a received response code
            
            BleLogger.Debug($"{this} construct | expectedResponse: {_expectedResponse}");
        }

        /// <summary>
        /// Accepts only notifications from the characteristic given to the constructor; all others
        /// return null, so a repository can run several builders over the same callback.
        /// </summary>
        public virtual IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report = null;

            // this report builder is not intended for status updates.
            BleLogger.Debug($"{this} construct | BuildReportFromCallback: {_characteristicUuid}");
            if (callback.CharacteristicId ==  _characteristicUuid)
            {
                report = OnControlPoint(callback.Data);
            }

            return report;
        }
        
        /// <summary>
        /// Control point command will respond using the same opcode if successful
        ///
        /// The commands will respond with a completion or error response, 
        /// the responses should be handled by the derived report builders
        /// as the implementation may differ depending the command
        /// </summary>
        public virtual IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            IIddRequestReport report;
            try
            {
                ControlPointData controlData = new ControlPointData(byteStream);
               
                BleLogger.Debug($"{this} OnControlPoint | expectedResponse: {_expectedResponse} | received: {controlData.OpCode}");
                // Example: a cancel-bolus builder expects CancelBolusRsp, so that opcode completes
                // at once, while a ResponseCode reply falls through to HandleResponseCode below.
                if (controlData.OpCode == _expectedResponse)
                {
                    // Builders that expect the generic response code can't complete on the opcode
                    // alone, because that opcode answers every command; the operand decides.
                    if (_expectedResponse == _errorResponseCode)
                    {
                        report = HandleResponseCode(controlData);
                    }
                    else
                    {
                        report = new IddRequestReport(IddOperationStatus.OperationComplete, byteStream);
                    }
                }
                else
                {
                    // Any other opcode still goes through response code handling, which recognises
                    // a failure reply for this command and turns unrelated opcodes into error
                    // reports.
                    report = HandleResponseCode(controlData);
                }
            }
            catch (ArgumentNullException ex)
            {
                BleLogger.Debug($"{this}Fatal Error | failed with Ex: {ex}");
                return new IddErrorReport(IddOperationStatus.OperationError, byteStream, ex, null, null, null);
            }
            return report;
        }

        /// <summary>
        /// Produces one of three outcomes: a request report, complete or error, for a response code
        /// that answers this command; null for a response code that answers another command; or an
        /// error report for any other opcode.
        /// </summary>
        protected IIddRequestReport HandleResponseCode(ControlPointData controlData)
        {
            IIddRequestReport report = null;
            try
            {
                if (controlData.OpCode == _errorResponseCode)
                {
                    ResponseCode responseCode = _serviceUtil.DecodeResponseCode(controlData.Operand);
                    // Replies to every command share the ResponseCode opcode, so the echoed
                    // request opcode is what ties a reply to this builder.
                    if (responseCode.RequestOpCode == _command)
                    {
                        if (responseCode.Value == (ushort) ControlPointResponseCode.Success)
                        {
                            BleLogger.Debug($"{this}OnResponseCode | {responseCode.RequestOpCode:X4} Success with value: {responseCode.Value:X4} | {Enum.GetName(typeof(ControlPointResponseCode), responseCode.Value)}");
                            report = new IddRequestReport(IddOperationStatus.OperationComplete, responseCode,
                                controlData.RawBytes);
                        }
                        else
                        {
                            BleLogger.Debug($"{this}OnResponseCode | {responseCode.RequestOpCode:X4} failed with value: {responseCode.Value:X4} | {Enum.GetName(typeof(ControlPointResponseCode), responseCode.Value)}");
                            // A failure value still yields an IddRequestReport, marked
                            // OperationError and carrying the decoded response code, not an
                            // IddErrorReport.
                            report = new IddRequestReport(IddOperationStatus.OperationError, responseCode,
                                controlData.RawBytes);
                        }
                    }
                    else
                    {
                        BleLogger.Debug($"response.RequestOpCode MISMATCH Not for this reportbuilder: received Request OpCode: {responseCode.RequestOpCode:X4} expected Command OpCode {_command:X4}"); //this is not the response code we're looking for
                        return null;
                    }
                }
                else
                {
                    BleLogger.Debug($"controlData.OpCode MISMATCH: received OpCode: {controlData.OpCode} expected OpCode {_errorResponseCode}");
                    return new IddErrorReport(IddOperationStatus.OperationError, controlData.RawBytes, null, null, controlData, null);
                }
            }
            catch (ArgumentNullException ex)
            {
                BleLogger.Debug($"{this}Fatal Error | failed with Ex: {ex}");
                return new IddErrorReport(IddOperationStatus.OperationError, controlData.RawBytes, ex, null, controlData, null);
            }

            return report;
        }
        
        // it is expected that this method can spit out null reports because it's too early to determine a status
        protected IIddRequestReport OnReportError(ControlPointData controlData)
        {
            try
            {
                if (controlData.OpCode == _errorResponseCode)
                {
                    var responseCode = _serviceUtil.DecodeResponseCode(controlData.Operand);
                    BleLogger.Debug($"{this}OnResponseCode | {responseCode.RequestOpCode} failed with value: {responseCode.Value}");
                    return new IddErrorReport(IddOperationStatus.OperationError, controlData.RawBytes, null, responseCode, null, null);
                }
                else
                {
                    BleLogger.Debug($"{this} OnExpectedResponseError: failed with unknown OpCode {controlData.OpCode}");
                    return new IddErrorReport(IddOperationStatus.OperationError, controlData.RawBytes, null, controlData, null);
                }
            }
            catch (ArgumentNullException ex)
            {
                BleLogger.Debug($"{this}Fatal Error | failed with Ex: {ex}");
                return new IddErrorReport(IddOperationStatus.OperationError, controlData.RawBytes, ex, null, null, null);
            }
        }
    }
}
