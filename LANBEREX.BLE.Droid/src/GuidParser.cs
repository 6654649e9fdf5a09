using System;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// Parses the UUID text Android gives: a full UUID, or a 16- or 32-bit UUID in hex, which
    /// stands for its place in the Bluetooth base UUID 0000xxxx-0000-1000-8000-00805F9B34FB.
    /// </summary>
    public static class GuidParser
    {
        private const string BaseUuidTail = "-0000-1000-8000-00805f9b34fb";

        public static Guid Parse(string uuid)
        {
            if (uuid.Length <= 8)
            {
                return Guid.Parse(uuid.PadLeft(8, '0') + BaseUuidTail);
            }
            return Guid.Parse(uuid);
        }
    }
}
