/*
 * Authentication exchange over the auth opcode and data characteristics: reading device and batch
 * certificates, challenging the IDD, and answering its challenge.
 */
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core.Authentication.Enums;
using LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers;

namespace LANBEREX.BLE.Mobile.Core.Authentication
{
    public interface IAuthenticationRequestHandler
    {
        Task<byte[]> ChallengeIDD(byte[] randomNumber);
        
        Task<byte[]> ReadDeviceCertificate();

        Task<byte[]> ReadBatchCertificate();

        Task<byte[]> GetWcChallenge();

        /// <summary>
        /// Yields AppCertChallengeFailed when nothing is read back.
        /// </summary>
        Task<SymmetricKeySharingState> SendSignedChallenge(byte[] signedChallenge);

        Task<IddRequestResponse> WriteAppCertificate(byte[] data);
    }
}
