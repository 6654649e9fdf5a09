/*
 * Opcodes for the status reader control point. Most requests pair with a distinct response opcode
 * that carries the answer, while ResetStatus has none listed.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
	//See Table 3.2 page 50
	public enum SRCPOpCode
	{
		None = 0x0000,
		/// <summary>
		/// Shared reply opcode, distinct from every per-request response value below.
		/// </summary>
		ResponseCode = 0x0303,

		// ** OPTIONAL ** 
		ResetStatus = 0x030C,

		// ** MANDATORY ** 
		GetActiveBolusIds = 0x330,
		GetActiveBolusIdsRsp = 0x33F,

		// ** MANDATORY ** 
		GetActiveBolusDelivery = 0x356,
		GetActiveBolusDeliveryRsp = 0x359,

		// ** MANDATORY ** 
		GetActiveBasalRateDelivery = 0x365,
		GetActiveBasalRateDeliveryRsp = 0x36A,

		GetTotalDailyInsulinStatus = 0x395,
		GetTotalDailyInsulinStatusRsp = 0x39A,
		GetCounter = 0x3A6,
		GetCounterRsp = 0x3A9,
		GetDeliveredInsulin = 0x3C0,
		GetDeliveredInsulinRsp = 0x3CF,
		GetInsulinOnBoard = 0x3F3,
		GetInsulinOnBoardRsp = 0x3FC
	}
}
