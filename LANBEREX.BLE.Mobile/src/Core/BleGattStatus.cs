/*
 * GATT status codes. Values 0x00 to 0x13 follow the attribute protocol error codes, and later
 * members add stack-level codes and alias names. Several names share one value, so converting a
 * number back to a name can give any of them.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum BleGattStatus
    {
        Success = 0x00,
        InvalidHandle = 0x01,
        ReadNotPermitted = 0x02,
        WriteNotPermitted = 0x03,
        InvalidPDU = 0x04,
        InsufficientAuthentication = 0x05,
        RequestNotSupported = 0x06,
        InvalidOffset = 0x07,
        InsufficientAuthorization = 0x08,
        PrepareQueueFull = 0x09,
        AttributeNotFound = 0x0a,
        AttributeNotLong = 0x0b,
        InsufficientEncryptionKeySize = 0x0C,
        InvalidAttributeValueLength = 0x0d,
        UnlikelyError = 0x0e,
        InsufficientEncryption = 0x0f,
        InsufficientResources = 0x11,
        DBOutOfSync = 0x12,
        ValueNotAllowed = 0x13,
        NoResources = 0x80,
        InternalError = 0x81,
        WrongState = 0x82,
        DBFull = 0x83,
        Busy = 0x84,
        /// <summary>
        /// The names the platform layer uses for the codes above, and the stack's error and
        /// authentication codes.
        /// </summary>
        ReadNotPermit = ReadNotPermitted,
        WriteNotPermit = WriteNotPermitted,
        InvalidPdu = InvalidPDU,
        NotFound = AttributeNotFound,
        NotLong = AttributeNotLong,
        InsufficientKeySize = InsufficientEncryptionKeySize,
        InvalidAttributeLength = InvalidAttributeValueLength,
        DatabaseOutOfSync = DBOutOfSync,
        ConnectionTerminatedPeerUser = 0x13,
        Internal = InternalError,
        DatabaseFull = DBFull,
        /// <summary>
        /// Error and ConnectionTimeout_miscError both hold 0x85.
        /// </summary>
        Error = 0x85,
        /// <summary>
        /// AuthenticationFailed is declared further down. Enum members may refer to later members,
        /// so AuthFail resolves to 0x89.
        /// </summary>
        AuthFail = AuthenticationFailed,
        ConnectionTimeout_miscError = 0x85,
        AuthenticationFailed = 0x89,
        ConnectionCongested = 0x8f,
        Failure = 0x101,
        None = 0xffff
    }
}
