using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class PrimingPayloadBuilder : IPrimingPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildStartPrimingPayload(UInt16 units)
        {
            var i = BitConverter.GetBytes((UInt16)CCPOpCode.StartPriming);
            // The priming amount is sent as given, without the unit multiplier.
            var u = BitConverter.GetBytes(units);

            return i.Concat(u.ToArray())
                .ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildStopPrimingPayload()
        {
            var i = BitConverter.GetBytes((UInt16)CCPOpCode.StopPriming);

            return i;
        }
    }
}
