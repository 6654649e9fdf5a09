/*
 * Drives an over-the-air firmware upload by switching the inherited characteristicId between the
 * OTA control and OTA data characteristics. SendOTACommand writes a one-byte command code to the
 * control characteristic and raises the static OTAEnabled flag. UploadGBLChunks writes the file in
 * 244-byte chunks to the data characteristic. Whether the upload succeeds or fails, it then sends
 * the finish and close commands and clears the flag.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Enums;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class FirmwareOTARequestHandler : BaseIddRequestHandler, IFirmwareOTARequestHandler
    {
        private readonly IddConfiguration _iddConfiguration;
        /// <summary>
        /// Static, so the flag is shared by every instance. Any OTA command sets it, and only the
        /// end of an upload clears it.
        /// </summary>
        public static bool OTAEnabled { get; private set; } = false;

        private Guid OTAControl { get; }
        private Guid OTAData { get; }

        public FirmwareOTARequestHandler(IBlePeripheralFactory peripheralFactory, IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            this._iddConfiguration = iddConfiguration;

            this.OTAControl = Guid.Parse(this._iddConfiguration.CharacteristicOptions.OTAControl);
            this.OTAData = Guid.Parse(this._iddConfiguration.CharacteristicOptions.OTAData);
        }

        public Task<IddRequestResponse> SendOTACommand(OTACommandCodes code)
        {
            // The payload is exactly one byte: the enum value cast to byte.
            byte[] payload = { (byte)code };

            // This must be set before the write, because WritePayload targets whatever
            // characteristicId currently holds.
            this.characteristicId = this.OTAControl;
            OTAEnabled = true;
            return this.WritePayload(payload);
        }

        public async Task<bool> UploadGBLChunks(byte[] file)
        {
            try
            {
                this.characteristicId = this.OTAData;
                // For example, a 1000-byte file gives chunks of 244, 244, 244, 244 and 24 bytes,
                // written in that order.
                var bytesChunked = ByteArrayToChunks(file, 244);

                foreach (var chunk in bytesChunked)
                {
                    var sentBytes = await this.WritePayload(chunk);
                    if (!sentBytes.WasSuccessful)
                    {
                        // The upload stops at the first failed chunk. If the response carries no
                        // exception, throwing null raises NullReferenceException, which the catch
                        // below also turns into false.
                        throw sentBytes.Exception;
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return false;
            }
            finally
            {
                // Runs after both success and failure. SendOTACommand switches characteristicId
                // back to the control characteristic, and the results of these two commands are
                // ignored.
                await this.SendOTACommand(OTACommandCodes.FinishedUploading);
                await this.SendOTACommand(OTACommandCodes.RequestConnectionClose);
                FirmwareOTARequestHandler.OTAEnabled = false;
            }

            return true;
        }
    }
}
