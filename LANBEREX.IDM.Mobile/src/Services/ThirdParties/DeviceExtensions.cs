/*
 * Converts between the stored third-party record (ThirdPartyDeviceApp) and the device model used
 * by the BLE integration layer, in both directions. Each direction maps the category and the
 * detailed type through private helpers. Those helpers throw on any value outside their known
 * cases, so a bad record fails at once instead of falling back to a default. The two conversions
 * are not exact inverses: the identifier is not carried back, status is reset to Default, and
 * HealthKit's icon is replaced on the way out.
 */
using LANBEREX.BLE.Mobile.Integration.Model;

using LANBEREX.Docstore.Models.ThirdParties;

using System;


namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// A positive Id becomes the identifier text, so 42 gives "42". An Id of zero or less gets
        /// a new random Guid, so repeated calls on the same unsaved record give different
        /// identifiers.
        /// </summary>
        public static DeviceModel ToDeviceModel(this ThirdPartyDeviceApp deviceApp)
        {
            return new DeviceModel
            {
                Name = deviceApp.Name,
                Category = deviceApp.Type.ToCategory(),
                DeviceTypeName = deviceApp.DetailedType.ToDeviceTypeName(),
                Identifier = deviceApp.Id > 0 ? deviceApp.Id.ToString() : Guid.NewGuid().ToString(),
                Manufacturer = deviceApp.Brand,
                RequiresBluetooth = deviceApp.RequiresBluetooth,
                SupportsMultipleConnections = deviceApp.SupportsMultipleConnections,
                CustomIcon = deviceApp.DetailedType == ThirdPartySupportedDevicesApps.HealthKit ? "icon_hk.svg" : deviceApp.CustomIcon,
            };
        }

        /// <summary>
        /// Throws when DeviceTypeName is blank or does not parse as a
        /// ThirdPartySupportedDevicesApps value.
        /// </summary>
        public static ThirdPartyDeviceApp FromDeviceModel(this DeviceModel device)
        {
            return new ThirdPartyDeviceApp
            {
                Name = device.Name,
                Type = device.Category.FromCategory(),
                Brand = device.Manufacturer,
                Status = ThirdPartyDeviceAppStatus.Default,
                DetailedType = device.DeviceTypeName.FromDeviceTypeName(),
                RequiresBluetooth = device.RequiresBluetooth,
                SupportsMultipleConnections = device.SupportsMultipleConnections,
                CustomIcon = device.CustomIcon,
            };
        }

        /// <summary>
        /// Only three values map. GlucoseMeter is the one type that becomes the generic Device
        /// category, and FromCategory maps Device back to GlucoseMeter, so these three survive a
        /// round trip.
        /// </summary>
        private static DeviceCategory ToCategory(this ThirdPartyDeviceAppType type)
        {
            switch (type)
            {
                case ThirdPartyDeviceAppType.None:
                    return DeviceCategory.None;
                case ThirdPartyDeviceAppType.App:
                    return DeviceCategory.App;
                case ThirdPartyDeviceAppType.GlucoseMeter:
                    return DeviceCategory.Device;
                default:
                    throw new ArgumentException($"Could not map {nameof(ThirdPartyDeviceAppType)} to {nameof(DeviceCategory)}.", nameof(type));
            }
        }

        private static ThirdPartyDeviceAppType FromCategory(this DeviceCategory category)
        {
            switch (category)
            {
                case DeviceCategory.None:
                    return ThirdPartyDeviceAppType.None;
                case DeviceCategory.App:
                    return ThirdPartyDeviceAppType.App;
                case DeviceCategory.Device:
                    return ThirdPartyDeviceAppType.GlucoseMeter;
                default:
                    throw new ArgumentException($"Could not map {nameof(DeviceCategory)} to {nameof(ThirdPartyDeviceAppType)}.", nameof(category));
            }
        }

        private static string ToDeviceTypeName(this ThirdPartySupportedDevicesApps detailedType)
        {
            // GetName returns null for a value with no defined member, such as an integer cast to
            // the enum; that case becomes ArgumentOutOfRangeException here.
            var name = Enum.GetName(typeof(ThirdPartySupportedDevicesApps), (int)detailedType);
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentOutOfRangeException(nameof(detailedType), $"Could not parse {nameof(detailedType)}: {detailedType}");
            }
            return name;
        }

        private static ThirdPartySupportedDevicesApps FromDeviceTypeName(this string deviceTypeName)
        {
            if (String.IsNullOrWhiteSpace(deviceTypeName))
            {
                throw new ArgumentException($"{nameof(deviceTypeName)} is null or empty.", nameof(deviceTypeName));
            }

            ThirdPartySupportedDevicesApps ty = ThirdPartySupportedDevicesApps.Default;
            // TryParse here is case-sensitive. It also accepts a numeric string, which succeeds
            // even when the number is not a defined member.
            if (!Enum.TryParse(deviceTypeName, out ty))
            {
                throw new ArgumentOutOfRangeException(nameof(deviceTypeName), $"{nameof(deviceTypeName)} is invalid: {deviceTypeName}");
            }

            return ty;
        }

    }
}
