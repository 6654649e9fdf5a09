/*
 * Builds byte payloads for basal template commands and for temporary basal commands.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    public interface IBasalPayloadBuilder
    {
		/// <summary>
		/// Returns a sequence of payloads, as the write and deactivate builders below also do.
		/// </summary>
		IEnumerable<byte[]> BuildSetActiveBasalPayload (IDDTemplate template);
		byte[] BuildActivateBasalPayload ();
		byte[] BuildResetBasalPayload ();
		IEnumerable<byte[]> BuildWriteBasalPayload (IDDTemplate template);
		IEnumerable<byte[]> BuildDeactivateActiveBasalPayload ();
		byte[] BuildSetTemporaryBasalPayload(IIDDTemporaryBasalConfig config);
		byte[] BuildCancelTemporaryBasalPayload();
		/// <summary>
		/// Returns an adjustment object rather than bytes, built from the same config type as the
		/// set payload.
		/// </summary>
		TBRAdjustment GetAdjustment(IIDDTemporaryBasalConfig config);
	}
}
