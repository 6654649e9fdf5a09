using System.Linq;
using System.Text;

namespace LANBEREX.BLE.Mobile.Util
{
    /// <summary>
    /// Renders characteristic values as text.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Two upper-case hex digits a byte, joined by the separator, e.g. "0A-1B".
        /// </summary>
        public static string ToHexString(this byte[] data, string separator = "")
        {
            return data == null ? null : string.Join(separator, data.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The bytes read as ASCII text.
        /// </summary>
        public static string ToAsciiString(this byte[] data)
        {
            return data == null ? null : Encoding.ASCII.GetString(data);
        }
    }
}
