/*
 * Controller action that ties a command to its opcode and its current state.
 */
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDControllerAction
    {
		IDDCommand Command { get; set; }
		CCPOpCode OpCode { get; set; }
        IDDCommandState State { get; set; }
    }
}
