using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core.Authentication.Enums;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload.Authentication;
using LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;

namespace LANBEREX.BLE.Mobile.Core.Authentication
{
    /// <summary>
    /// Runs the authentication service handshake over two characteristics: an opcode characteristic
    /// that selects the operation and a data characteristic that carries its bytes.
    /// </summary>
    public class AuthenticationRequestHandler : BaseIddRequestHandler, IAuthenticationRequestHandler
    {
        /// <summary>
        /// Holds the characteristic UUID strings; they are parsed with Guid.Parse on each write or
        /// read, so a malformed string throws at that point rather than here.
        /// </summary>
        private readonly CharacteristicOptions _characteristicOptions;
        private readonly IAuthenticationPayloadBuilder _authPayloadBuilder;

        public AuthenticationRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IddConfiguration iddConfiguration,
            IAuthenticationPayloadBuilder authPayloadBuilder)
            : base(peripheralFactory, iddConfiguration)
        {
            // The payload builder frames every outgoing data chunk before it is written.
            _authPayloadBuilder = authPayloadBuilder;
            _characteristicOptions = iddConfiguration.CharacteristicOptions;
        }
        
        /// <summary>
        /// Each opcode is sent as a two-byte ushort in machine byte order. On little-endian
        /// hardware, WriteOperationDone (0xFF) becomes FF 00 and ReadSymmetricKeySharingStatus
        /// (0x0303) becomes 03 03.
        /// </summary>
        private Task<IddRequestResponse> WriteAuthOpCode(AuthServiceOpCode opCode)
        {
            // The shared characteristicId field must point at the opcode characteristic before
            // WritePayload runs, because WritePayload targets whatever the field holds at that
            // moment.
            characteristicId = Guid.Parse(_characteristicOptions.AuthenticationCommand);
            return WritePayload(BitConverter.GetBytes((ushort)opCode));
        }
        
        /// <summary>
        /// Returns a failed response without writing when the builder throws. That exception is
        /// carried in the response instead of being logged.
        /// </summary>
        private Task<IddRequestResponse> WriteAuthData(byte[] data)
        {
            try
            {
                // Retargets the shared characteristicId to the data characteristic. Calls on this
                // instance must therefore be awaited one after another, or a concurrent call could
                // redirect the write.
                characteristicId = Guid.Parse(_characteristicOptions.AuthenticationData);
                BleLogger.Debug($"{this} WriteAuthenticationData", nameof(WriteAuthData));
                byte[] payload = null;
                try
                {
                    payload = _authPayloadBuilder.BuildWriteDataPayload(data);
                }
                catch (Exception e)
                {
                    // A builder failure stops this chunk only. The caller decides whether to
                    // continue the sequence.
                    return Task.FromResult(new IddRequestResponse
                        {Exception = e, WasSuccessful = false});
                }

                return WritePayload(payload);
            }
            catch (Exception e)
            {
                BleLogger.Critical("Failed to write data", e, null, nameof(WriteAuthData));
            }
            // Reached only when the outer block threw, for example on an unparsable UUID. That
            // failure is logged as critical rather than returned as an exception.
            return Task.FromResult(new IddRequestResponse {WasSuccessful = false});
        }
        
        /// <summary>
        /// Reassembles a multi-part read by repeating reads until one fails or carries at most one
        /// byte. The first byte of every read is dropped as a header. Example: reads of [h,1,2],
        /// [h,3] and [h] give [1,2,3].
        /// </summary>
        private async Task<byte[]> ReadAuthData()
        {
            List<byte> res = new List<byte>();
            try
            {
                characteristicId = Guid.Parse(_characteristicOptions.AuthenticationData);
                BleLogger.Debug($"{this} ReadAuthenticationData", nameof(ReadAuthData));
                // A read that throws is logged, and the bytes gathered so far are returned. The
                // result can therefore be partial or empty.
                BleReadEvent response = await ReadCharacteristic();
                // A read of one byte or fewer ends the loop, so a header-only read marks the end
                // of the data.
                while (response.Status == BleStatus.Success && response != null && response.Data?.Length > 1)
                {
                    foreach (byte b in response.Data.Skip(1).ToArray())
                    {
                        res.Add(b);
                    }
                    response = await ReadCharacteristic();
                }
            }
            catch (Exception e)
            {
                BleLogger.Error(Mobile.Logging.Errors.Services.ReadAuthenticationData, null, e, null, nameof(ReadAuthData));
            }
            return res.ToArray();
        }
        
        /// <summary>
        /// Sends the app's random challenge to the device and reads back the device's signed
        /// response. The opcode, data, done and read-request steps must stay in this order, because
        /// the device acts on the opcode last written.
        /// </summary>
        public async Task<byte[]> ChallengeIDD(byte[] randomNumber)
        {
            // write opcode to auth op code characteristic
            var writeAuthOpCodeResult = await WriteAuthOpCode(AuthServiceOpCode.WriteIDDCertChallenge);
            // Only the first opcode write is checked. Later steps run whatever their own results
            // are.
            if (writeAuthOpCodeResult.WasSuccessful)
            {
                // write challenge random number to auth data characteristic
                await WriteAuthData(randomNumber);

                // write opcode back to auth op code characteristic indicate whenever request is completed
                await WriteAuthOpCode(AuthServiceOpCode.WriteOperationDone);

                // write opcode to auth op code characteristic
                await WriteAuthOpCode(AuthServiceOpCode.ReadIDDCertChallengeResponse);

                // read the signed challenge
                return await ReadAuthData();
            }
            // An empty array here means the device never accepted the challenge opcode.
            return Array.Empty<byte>();
        }

        /// <summary>
        /// Reads the device certificate. Its length is set by the device, because ReadAuthData
        /// keeps reading until an end read arrives.
        /// </summary>
        public async Task<byte[]> ReadDeviceCertificate()
        {
            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.ReadIDDDeviceCert);

            // read certificate
            return await ReadAuthData();
        }
        
        /// <summary>
        /// Reads the batch certificate in the same way as the device certificate, under its own
        /// opcode.
        /// </summary>
        public async Task<byte[]> ReadBatchCertificate()
        {
            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.ReadIDDBatchCert);

            // read certificate
            return await ReadAuthData();
        }

        /// <summary>
        /// Reads the challenge the device issues for the app to sign.
        /// </summary>
        public async Task<byte[]> GetWcChallenge()
        {
            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.ReadAppCertChallenge);

            // read the challenge
            return await ReadAuthData();
        }
        
        /// <summary>
        /// Writes the app's signed challenge, then reads back the symmetric key sharing state. The
        /// device's reply is taken from its first payload byte.
        /// </summary>
        public async Task<SymmetricKeySharingState> SendSignedChallenge(byte[] signedChallenge)
        {
            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.WriteAppCertChallengeResponse);

            // write signed challenge
            await WriteAuthData(signedChallenge);
            
            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.WriteOperationDone);

            // write opcode to auth op code characteristic
            await WriteAuthOpCode(AuthServiceOpCode.ReadSymmetricKeySharingStatus);

            
            var handshakeResult = await ReadAuthData();
            // The first reassembled byte is cast directly to SymmetricKeySharingState, so a value
            // outside that enum passes through undefined. A failed or empty read reports the
            // failure code.
            return handshakeResult.Length > 0 ? (SymmetricKeySharingState) handshakeResult[0] : SymmetricKeySharingState.AppCertChallengeFailed;
        }
        
        /// <summary>
        /// Writes the app certificate in chunks of 240 bytes, between the WriteAppCert opcode and
        /// the WriteOperationDone opcode.
        /// </summary>
        public async Task<IddRequestResponse> WriteAppCertificate(byte[] data)
        {
            await WriteAuthOpCode(AuthServiceOpCode.WriteAppCert);

            // Example: a 500-byte certificate is sent as chunks of 240, 240 and 20 bytes. A null
            // certificate sends no data, but both opcodes are still written.
            var packets = data?.Split(240).ToList();
            
            if (packets != null)
            {
                foreach (var packet in packets)
                {
                    await WriteAuthData(packet);    
                }
            }
            

            // write opcode to auth op code characteristic indicate whenever request is completed
            return await WriteAuthOpCode(AuthServiceOpCode.WriteOperationDone);
        }
    }
}
