using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class FillReservoirPayloadBuilder : IFillReservoirPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildFillDevicePayload(ushort units)
        {
            var i = BitConverter.GetBytes((UInt16)CCPOpCode.SetInitialReservoirFillLevel);
            // Units are sent unscaled, unlike the low reservoir and bolus amounts.
            var u = BitConverter.GetBytes(units);


            return i.Concat((u.ToArray()))
                .ToArray();
        }
    }
}
