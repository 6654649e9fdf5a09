/*
 * Builds the record that BgmDeviceService.Configure sends: a Bluetooth glucose meter marked
 * Connected and typed as AccuChek_Guide, whatever name and brand are passed, with multiple
 * connections off.
 */
using LANBEREX.Docstore.Models.ThirdParties;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public static class ThirdPartyDevicesAndAppsFactory
    {
        public static ThirdPartyDeviceApp CreateBGDevice(string name, string brand)
        {
            return new ThirdPartyDeviceApp()
            {
                Name = name,
                Brand = brand,
                Type = ThirdPartyDeviceAppType.GlucoseMeter,
                Status = ThirdPartyDeviceAppStatus.Connected,
                DetailedType = ThirdPartySupportedDevicesApps.AccuChek_Guide,
                RequiresBluetooth = true,
                SupportsMultipleConnections = false,
            };
        }
    }
}
