/*
 * States read back as the first byte after SendSignedChallenge; AppCertChallengeFailed is also
 * returned for an empty read.
 */
namespace LANBEREX.BLE.Mobile.Core.Authentication.Enums
{
    public enum SymmetricKeySharingState
    {
        ResetValue = 0,
        ValidAppCertReceived = 1,
        AppCertChallengeSent = 2,
        ReadyToShareEphemeralKey = 16,
        SessionKeyEstablished = 32,
        SessionKeyRevoked = 48,
        AppCertChallengeFailed=255,
    }
}
