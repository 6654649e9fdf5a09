/*
 * Builds the authentication data payload: a single length byte followed by the data bytes
 * unchanged.
 */
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload.Authentication
{
    /// <inheritdoc/>
    public class AuthenticationPayloadBuilder : IAuthenticationPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildWriteDataPayload(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("The authentication payload can't be null");
            }

            if (data.Length == 0)
            {
                throw new ArgumentException("The authentication payload can't be empty");
            }

            if (data.Length > 240)
            {
                throw new ArgumentException("The authentication payload can't exceed 240 bytes");
            }

            // The earlier checks hold the length between 1 and 240, so the cast to byte never
            // wraps. For example, 16 data bytes give a 17-byte payload that starts with 0x10.
            byte length = (byte)data.Count();

            return new byte[] { length }
                .Concat(data).ToArray();
        }
    }
}
