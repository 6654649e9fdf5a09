/*
 * Shared plumbing for the request handlers. Each subclass sets characteristicId, and these helpers
 * get the currently connected peripheral from the factory and read or write that characteristic
 * with the configured command response timeout. WritePayload turns a missing id or a write
 * exception into an unsuccessful IddRequestResponse, and reports a missing peripheral as a
 * Disconnected failure. ReadCharacteristic returns a Disconnected event when there is no
 * peripheral, but throws when the id is empty. ByteArrayToChunks splits large payloads so they can
 * be written one after another.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public abstract class BaseIddRequestHandler
    {
        private readonly IBlePeripheralFactory _peripheralFactory;
        private readonly IddConfiguration _iddConfiguration;

        /// <summary>
        /// The target of every read and write. It is public and mutable, so a handler that switches
        /// it, as the OTA handler does, changes where its later calls go.
        /// </summary>
        public Guid characteristicId { get; set; }

        public BaseIddRequestHandler(IBlePeripheralFactory peripheralFactory, IddConfiguration iddConfiguration)
        {
            this._peripheralFactory = peripheralFactory;
            this._iddConfiguration = iddConfiguration;
        }

        protected async Task<BleReadEvent> ReadCharacteristic()
        {
            // The peripheral is fetched before the id check, so the factory is called even when
            // the id is empty.
            var peripheral = this._peripheralFactory.CreateCurrentlyConnectedPeripheral();
            if (this.characteristicId == Guid.Empty)
            {
                // This is thrown rather than returned, so callers of ReadCharacteristic must catch
                // it themselves.
                throw new ArgumentNullException(nameof(this.characteristicId));
            }

            if (peripheral == null)
            {
                return new BleReadEvent(BleStatus.Disconnected, "No connected device found", BleGattStatus.None, null);
            }

            var readEvent = await peripheral.ReadCharacteristic(this.characteristicId, this._iddConfiguration.DeviceParameters.CommandResponseTimeout);
            // The cast throws InvalidCastException if the peripheral returns a different event
            // type.
            return (BleReadEvent)readEvent;
        }

        protected async Task<IddRequestResponse> WritePayload(byte[] payload)
        {
            Console.WriteLine($"{this} WritePayload");
            var blePeripheral = this._peripheralFactory.CreateCurrentlyConnectedPeripheral();
            var errorResponse = new IddRequestResponse();
            IBleEvent result;

            try
            {
                // Thrown inside the try, so the catch below turns it into an unsuccessful response
                // with this exception attached.
                if (this.characteristicId == Guid.Empty)
                {
                    throw new ArgumentNullException(nameof(this.characteristicId));
                }

                if (blePeripheral == null)
                {
                    // A missing peripheral is reported as a BLEException with Disconnected status
                    // and is not logged.
                    return new IddRequestResponse() { WasSuccessful = false, Exception = new BLEException(BleStatus.Disconnected, "No paired device was found") };
                }

                Console.WriteLine($"{this} WritePayload: {this.characteristicId}");
                result = await blePeripheral.WriteCharacteristic(
                    this.characteristicId,
                    payload,
                    this._iddConfiguration.DeviceParameters.CommandResponseTimeout);
            }
            catch (Exception ex)
            {
                BleLogger.Error(Logging.Errors.Services.WritePayloadFailure, new Dictionary<string, string> { { "{exception stack}", ex.StackTrace } }, ex);

                errorResponse.Exception = ex;
                errorResponse.WasSuccessful = false;
                return errorResponse;
            }

            // Success depends only on the BLE status of the write; no response data from the
            // device is read here.
            return new IddRequestResponse() { WasSuccessful = result.Status == BleStatus.Success };
        }

        /// <summary>
        /// Splits bytes into consecutive chunks of chunkSize, with the last chunk holding the
        /// remainder. For example, 500 bytes with a size of 244 give chunks of 244, 244 and 12
        /// bytes. An empty array gives an empty list.
        /// </summary>
        protected static List<byte[]> ByteArrayToChunks(byte[] bytes, int chunkSize)
        {
            var offset = 0;
            var chunkList = new List<byte[]>();
            while (offset < bytes.Length)
            {
                var realSize = chunkSize;
                if (bytes.Length - offset < chunkSize)
                {
                    realSize = bytes.Length - offset;
                }

                var chunk = new byte[realSize];
                Array.Copy(bytes, offset, chunk, 0, realSize);
                chunkList.Add(chunk);
                offset = offset + realSize;
            }

            return chunkList;
        }
    }
}
