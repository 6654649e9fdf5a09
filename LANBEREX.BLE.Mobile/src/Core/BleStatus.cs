/*
 * Outcome codes for BLE operations, numbered implicitly from Success = 0 in declared order.
 * Inserting or reordering a member renumbers every member after it. Members from
 * AlreadyInRequestedState on mirror platform-layer results. Some of them share names with
 * BleGattStatus members but are separate values.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum BleStatus
    {
        /// <summary>
        /// ReadAuthData keeps reading the auth data characteristic while each read reports Success
        /// and carries more than one byte. Any other status ends its loop.
        /// </summary>
        Success = 0,
        Unknown,
        DeviceNull,
        PeripheralNull,
        ServiceNull,
        CharacteristicNull,
        RadioNotAvailable,
        LocationPermissionDenied,
        LocationServiceDisabled,
        ScanningAlreadyStarted,
        ScanningFailed,
        ScanningFailedConnected,
        ScannerRegistrationFailed,
        ScannerInternalError,
        ServiceDiscoveryActive,
        ServiceDiscoveryCanceled,
        ServiceDiscoveryServiceNull,
        ServiceDiscoveryError,
        Connected,
        Disconnected,
        PeripheralLookupFailed,
        StillPairedInSettings,
        PairingFailed,
        GattInstanceNull,
        GattUnknown,
        GattBusy,
        GattInternal,
        GattInvalid,
        GattQueueFull,
        GattConnectionFailure,
        GattConnectionTimeout,
        GattInvalidValue,
        GattNotPermitted,
        GattResourceError,
        GattSizeCheckFailed,
        AuthorizationInsufficient,
        AuthenticationInsufficient,
        EncryptionInsufficient,
        SynchronizationFailed,
        GattUnavailable,
        NotifyIndicateEnableFailure,
        GattDBError,
        GattTimeout,
        /// <summary>
        /// Results that the platform layer reports.
        /// </summary>
        AlreadyInRequestedState,
        AlreadyScanning,
        /// <summary>
        /// This is a separate member from AuthenticationInsufficient and from
        /// BleGattStatus.AuthenticationFailed (0x89), which is far above any value in this enum.
        /// </summary>
        AuthenticationFailed,
        BluetoothRadioDisabled,
        Busy,
        ConnectionFailed,
        DatabaseError,
        DeviceBusy,
        DeviceConnected,
        EncryptionFailed,
        GeneralUnspecifiedError,
        HardwareUnsupported,
        InsufficientResources,
        InvalidAttribute,
        InvalidData,
        MissingAppIdentifier,
        NotFound,
        NotReady,
        PersmissionsDenied,
        QueueFull,
        ServiceDiscoveryFailed,
        Stop,
        Throttled,
        Unauthorized,
        UnlikelyError,
        UnsupportedOperation,
        WrongParameter
    }
}
