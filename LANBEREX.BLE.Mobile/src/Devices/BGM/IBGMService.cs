/*
 * Asynchronous persistence for glucose meter readings and each meter's device document, keyed by
 * the meter's Bluetooth address string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.BGM {
	public interface IBGMService {
		Task<bool> SaveGlucoseEventsAsync(IEnumerable<BGMeasurement> measures, string bleAddress, BGMDeviceDocument source);
		Task<BGMDeviceDocument> GetBGMDeviceDoc(string bleAddress);
		Task<bool> Save(BGMDeviceDocument doc, string bleAddress);
	}
}
