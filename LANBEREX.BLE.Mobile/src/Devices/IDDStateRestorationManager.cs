/*
 * Restores a saved session from a token. It asks the device manager to reconnect to the device the
 * token names, loads the token's controller document into the held controller document, and then
 * derives a coarse state from that document and the current device. Every outcome, including a
 * failure, comes back as an IDDStateRestorationDetails rather than as a thrown exception.
 */
using System;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDStateRestorationManager : IIDDStateRestorationManager
    {
        private readonly IBLEDeviceManager _iddDeviceManager;
        private readonly IIDDDeviceFactory _deviceFactory;
        /// <summary>
        /// Never reassigned after construction, so each restore loads into the injected instance,
        /// and ReadCurrentState reads that same instance afterwards.
        /// </summary>
        private IIDDControllerDocument _controllerDocument;

        public IDDStateRestorationManager(IBLEDeviceManager iddDeviceManager, IIDDDeviceFactory deviceFactory,
            IIDDControllerDocument controllerDocument)
        {
            _iddDeviceManager = iddDeviceManager;
            _deviceFactory = deviceFactory;
            _controllerDocument = controllerDocument;
        }

        /// <summary>
        /// Works in two guarded phases. If beginning the reconnect throws, the failure is marked
        /// retryable and the method returns before any document is loaded. If the load or state
        /// read throws, RestoreSuccessful is false and RestoreRetryable keeps its default of false.
        /// An invalid token never touches the device manager.
        /// </summary>
        public IDDStateRestorationDetails Restore(IDDStateRestoreToken restoreToken)
        {
            var result = new IDDStateRestorationDetails();
            if (restoreToken.IsValid)
            {
                try
                {
                    // begin the reconnection attempt on the device manager
                    _iddDeviceManager.BeginReconnect(restoreToken.Device.OsIdentifier);
                }
                catch (Exception e)
                {
                    BleLogger.Error($"Failure to begin reconnection", e);
                    result.RestoreSuccessful = false;
                    result.RestoreException = e;
                    result.RestoreRetryable = true;
                    result.RestoreErrorMessage = e.Message;
                    return result;
                }

                // we've attempted to restore connectoin, load the current state into main controller document and determine validity
                try
                {
                    // The load has to run before ReadCurrentState, because the state is read from
                    // the document this call has just filled.
                    result.DeviceWasInExpectedState = LoadControllerDocumentIntoMemory(restoreToken.ControllerDocument);
                    result.CurrentState = ReadCurrentState(); 
                    result.RestoreSuccessful = true;
                }
                catch (Exception e)
                {
                    BleLogger.Error($"Failure load controller document and validate restore", e);
                    result.RestoreSuccessful = false;
                }

                return result;
            }

            // This path is reached only when IsValid is false. It is reported as not retryable,
            // because the same token would fail the same check again.
            result.RestoreSuccessful = false;
            result.RestoreRetryable = false;
            result.RestoreException = new InvalidStateRestoreTokenException { InvalidToken = restoreToken };
            return result;
        }

        /// <summary>
        /// Checks run in priority order: active basal, then primed, then paired. For example, a
        /// document with both HasActiveBasal and IsPrimed true gives PrimedActiveBasal. The device
        /// factory is consulted only when the document is not primed. The device must be both
        /// paired and connected to count as Paired; otherwise the result is Unknown.
        /// </summary>
        private IDDFiniteState ReadCurrentState()
        {
            if (_controllerDocument.HasActiveBasal)
                return IDDFiniteState.PrimedActiveBasal;
            if (_controllerDocument.IsPrimed)
                return IDDFiniteState.Primed;
            else
            {
                var device = _deviceFactory.GetCurrentDevice();
                if (device.IsPaired && device.IsConnected)
                    return IDDFiniteState.Paired;
            }

            return IDDFiniteState.Unknown;
        }

        private bool LoadControllerDocumentIntoMemory(IIDDControllerDocument controllerDocument)
        {
            _controllerDocument.LoadFromDocument(controllerDocument);
            return true;
        }
    }

    public class IDDStateRestorationDetails
    {
        public IDDStateRestorationDetails()
        {
            // Each details object gets a fresh Guid, so separate restore attempts can be told
            // apart in their results.
            TransationId = Guid.NewGuid();
        }

        public Guid TransationId { get; set; }
        public bool DeviceWasInExpectedState { get; set; }
        public bool RestoreSuccessful { get; set; }
        public bool RestoreRetryable { get; set; }
        public IDDFiniteState CurrentState { get; set; }
        public string RestoreErrorMessage { get; set; }
        public Exception RestoreException { get; set; }
    }

    public class IDDStateRestoreToken
    {
        public IDDStateRestoreToken(IDDDeviceDocument device, IIDDControllerDocument controllerDocument)
        {
            this.Device = device;
            this.ControllerDocument = controllerDocument;
        }

        public IDDDeviceDocument Device { get; set; }
        public IIDDControllerDocument ControllerDocument { get; set; }

        /// <summary>
        /// Both parts are required: a token with a null device or a null controller document is
        /// rejected by Restore.
        /// </summary>
        public bool IsValid => ControllerDocument != null && Device != null;
    }
}
