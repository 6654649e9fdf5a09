/*
 * Holds the settings of a TBR adjustment: flags, value type and value, duration, template number
 * and delivery context.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class TBRAdjustment : ITBRAdjustment
    {
        public byte Flags { get; set; }
        public TBRValueType ValueType { get; set; }
        public ushort Value { get; set; }
        public ushort Duration { get; set; }
        public byte TemplateNumber { get; set; }
        public BasalDeliveryContext Context { get; set; }

        public TBRAdjustment()
        {
        }
    }
}
