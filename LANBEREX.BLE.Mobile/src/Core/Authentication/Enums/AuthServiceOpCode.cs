/*
 * Opcodes written to the authentication command characteristic, each one setting up the auth data
 * read or write that follows. The request handler sends every opcode as a two-byte ushort from
 * BitConverter.GetBytes. Certificate reads, both challenge exchanges and the key-sharing status
 * read each start with one of these. WriteOperationDone closes a write made of one or more data
 * packets. IddDescription gives each code a readable label.
 */
using LANBEREX.BLE.Mobile.Configuration.IDD.Attributes;

namespace LANBEREX.BLE.Mobile.Core.Authentication.Enums
{
    /// <summary>
    /// Represents the enum for opcode specifications sent WriteOpCode characteristic in authentication service
    /// </summary>
    public enum AuthServiceOpCode
    {
        //Controlling point procedure opcode
        [IddDescription("IDD Device Certificate")]
        ReadIDDDeviceCert = 0x0F,
        [IddDescription("IDD Batch Certificate")]
        ReadIDDBatchCert = 0x33,
        [IddDescription("IDD Certificate Challenge Response")]
        WriteIDDCertChallenge = 0x66,
        [IddDescription("IDD Challenge Response")]
        ReadIDDCertChallengeResponse = 0x69,
        [IddDescription("Application Certificate")]
        WriteAppCert = 0xAA,
        [IddDescription("Application Certificate Challenge")]
        ReadAppCertChallenge = 0xC3,
        [IddDescription("Application Certificate Challenge Response")]
        WriteAppCertChallengeResponse = 0xCC,
        [IddDescription("Operation Done Flag")]
        WriteOperationDone = 0xFF,
        /// <summary>
        /// This code and the three after it need more than one byte, so the upper byte of the
        /// two-byte write is not zero for them.
        /// </summary>
        [IddDescription("Read Symmetric Key Sharing Status")]
        ReadSymmetricKeySharingStatus = 0x0303,
        [IddDescription("Read device identity signed ephemeral key")]
        ReadDeviceIdentitySignedEphemeralKey = 0x030C,
        [IddDescription("Write app identity signed ephemeral key")]
        WriteAppIdentitySignedEphemeralKey = 0x330,
        [IddDescription("Generate a new session key")]
        WriteGenerateNewSessionKey = 0x33f,
    }
}
