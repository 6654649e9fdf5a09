/*
 * Holds the settings for one temporary basal rate. The constructor fills every property, and all
 * setters stay public.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using LANBEREX.BLE.Mobile.Core.Services;

    public class IDDTemporaryBasalConfig : IIDDTemporaryBasalConfig
    {
        public string Id { get; set; }
        public IDDBasalSetSource Source { get; set; }
        public IDDBasalValueType ValueType { get; set; }
        public bool OverrideCurrentTBR { get; set; }
        public ushort Value { get; set; }
        public ushort Duration { get; set; }

        public IDDTemporaryBasalConfig(
            IDDBasalSetSource source,
            IDDBasalValueType valueType,
            ushort value,
            ushort duration,
            string id = null,
            bool overrideCurrent = false)
        {
            Id = id;
            Source = source;
            ValueType = valueType;
            Value = value;
            Duration = duration;
            OverrideCurrentTBR = overrideCurrent;
        }
    }
}
