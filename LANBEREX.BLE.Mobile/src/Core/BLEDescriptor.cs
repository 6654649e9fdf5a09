using System;
namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEDescriptor : IBLEDescriptor
    {
        public object NativeDescriptor { get; }

        public Guid Uuid { get; }

        /// <summary>
        /// String containing client UUID.  This value is known in standard bluetooth specs.
        /// </summary>
        public const string CLIENT_CHARACTERISTIC_CONFIG = "00002902-0000-1000-8000-00805f9b34fb";

        public BLEDescriptor(Guid uuid, object nativeDescriptor)
        {
            Uuid = uuid;
            NativeDescriptor = nativeDescriptor;

        }
    }
}
