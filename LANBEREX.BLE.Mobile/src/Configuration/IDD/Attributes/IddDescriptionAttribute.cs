using System.ComponentModel;

namespace LANBEREX.BLE.Mobile.Configuration.IDD.Attributes
{
    /// <summary>
    /// Readable name of an IDD opcode; being a DescriptionAttribute, GetEnumDescriptionValue reads it.
    /// </summary>
    public class IddDescriptionAttribute : DescriptionAttribute
    {
        public IddDescriptionAttribute(string description) : base(description)
        {
        }
    }
}
