/*
 * Mutable holder for a command, its control point op code and its state, which start as None, None
 * and Idle.
 */
using LANBEREX.BLE.Mobile.Core.Services;
namespace LANBEREX.BLE.Mobile.Devices
{
	public class IDDControllerAction : IIDDControllerAction
	{
        public IDDControllerAction()
        {
            Command = IDDCommand.None;
            OpCode = CCPOpCode.None;
            State = IDDCommandState.Idle;
		}

        public IDDCommand Command { get; set; }
        public CCPOpCode OpCode { get; set; }
        public IDDCommandState State { get; set; }
	}
}
