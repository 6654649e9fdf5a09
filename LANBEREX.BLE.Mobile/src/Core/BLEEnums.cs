/*
 * Two enums for BLE errors: one holds raw GATT status codes as numeric values, the other a coarser
 * set of failure categories numbered from zero, with Success first.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Each member carries its numeric status code, so an integer status casts straight to this
    /// enum; a value with no member stays a plain number after the cast.
    /// </summary>
    public enum BLEGattErrorTypes
    {
        GattSuccess = 0x00,
        GattInvalidHandle = 0x01,
        GattReadNotPermitted = 0x02,
        GattWriteNotPermitted = 0x03,
        GattInvalidPDU = 0x04,
        GattInsufficientAuthentication = 0x05,
        GattRequestNotSupported = 0x06,
        GattInvalidOffset = 0x07,
        GattInsufficientAuthorization = 0x08,
        GattPrepareQueueFull = 0x09,
        GattAttributeNotFound = 0x0a,
        GattAttributeNotLong = 0x0b,
        GattInsufficientEncryptionKeySize = 0x0c,
        GattInvalidAttributeValueLength = 0x0d,
        GattUnlikelyError = 0x0e,
        GattInsufficientEncryption = 0x0f,
        GattInsufficientResources = 0x11,
        GattDBOutOfSync = 0x12,
        GattValueNotAllowed = 0x13,
        /// <summary>
        /// Codes jump from 0x13 to 0x80 here, so nothing in between has a named member.
        /// </summary>
        GattNoResources = 0x80,
        GattInternalError = 0x81,
        GattWrongState = 0x82,
        GattDBFull = 0x83,
        GattBusy = 0x84,
        GattError = 0x85,
        GattAuthenticationFailed = 0x89,
        GattConnectionCongeted = 0x8f,
        /// <summary>
        /// GattFailure is the only member wider than one byte, so the values do not all fit in a
        /// byte.
        /// </summary>
        GattFailure = 0x0101
    }

    /// <summary>
    /// Members after Success are implicit sequential ints, so inserting one mid-list renumbers
    /// every later member.
    /// </summary>
    public enum BLEExceptionType
    {
        Success = 0,
        Unknown,
        DeviceNull,
        ServiceNull,
        CharacteristicNull,
        RadioNotAvailable,
        ServiceDiscoveryServiceNull,
        ServiceDiscoveryError,
        AuthorizationInsufficient,
        ScanningAlreadyStarted,
        ScanningFailed,
        Disconnected,
        PeripheralLookupFailed,
        StillPairedInSettings,
        PairingFailed,
        LocationPermissionDenied,
        LocationServiceDisabled,
        GattUnknown,
        GattBusy,
        GattInternal,
        GattInvalid,
        GattQueueFull,
        GattConnectionFailure,
        GattInvalidValue,
        GattNotPermitted,
        GattResourceError,
        GattSizeCheckFailed,
        AuthenticationInsufficient,
        EncryptionInsufficient,
        SynchronizationFailed,
        GattUnavailable,
        NotifyIndicateEnableFailure,
        GattDBError,
        GattTimeout
    }
}
