/*
 * Splits a control point reply into a two-byte op code and the remaining payload, then wraps the
 * result with the command it answers so event handlers receive both.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public static class ControlPointUtil
    {
      

        /// <summary>
        /// Needs at least two bytes or indexing throws; the op code is read in host byte order, so
        /// {0x03,0x0F,0xAA} on a little-endian host gives 0x0F03 and payload {0xAA}.
        /// </summary>
        public static ControlPointData DecodeControlData(byte[] data) {
            var opCodeByteArray = new byte[] {data[0], data[1]};
            var opCode = BitConverter.ToUInt16(opCodeByteArray, 0);
            var dataArray = new byte[data.Length - opCodeByteArray.Length];
            Array.Copy(data, 2, dataArray, 0, data.Length - opCodeByteArray.Length);
            return new ControlPointData(opCode, dataArray);
        }

        public static IDDControlPointEventArgs<T> DecodeControlDataToEventArgs<T>(T command, byte[] data) {
            var result = new IDDControlPointEventArgs<T>();
            result.Command = command;
            result.Data = DecodeControlData(data);
            return result;
        }

    }
}
