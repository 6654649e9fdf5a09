/*
 * Status, UI state, type and identity enums for third-party devices and apps. In
 * ThirdPartySupportedDevicesApps, AccuChek_Guide is set equal to BGM. Both names therefore share
 * the value 2 and cannot be told apart once converted to a number.
 */
namespace LANBEREX.Docstore.Models.ThirdParties
{
    public enum ThirdPartyDeviceAppStatus
    {
        Default = 0,
        Connected,
        NotConnected,
        Synchronizing
    }

    public enum ThirdPartyDeviceAppStatusUI
    {
        Default = 0,
        BluetoothOFF,
        BluetoothON,
        Found,
        Pairing,
        Connected,
        Disconnected,
        PairingFailed,
        Reading,
        ReadingFailed,
        ReadingSuccess,
        Processing
    }

    public enum ThirdPartyDeviceAppType
    {
        GlucoseMeter,
        InsulinPump,
        App,
        None
    }

    public enum ThirdPartySupportedDevicesApps
    {
        Default = 0,
        HealthKit,
        BGM,
        AccuChek_Guide = BGM
    }
}
