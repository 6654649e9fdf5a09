using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Devices.IDD;
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
	public interface IIDDDevice : IBLEDevice, IDisposable
	{

		/// <summary>
		/// Current time access for this device.
		/// </summary>
		ICTSCurrentTime CurrentTime { get; }

		/// <summary>
		/// A settable delegate property, not an event, so assigning it replaces any existing
		/// handler.
		/// </summary>
		EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted { get; set; }

		/// <summary>
		/// Binds the peripheral and its advertisement data to this device.
		/// </summary>
		void PopulatePeripheralAndEvents (IBLEPeripheral peripheral, BLEAdvertisementData data);
		void BuildTemplate();
		void LogActivity (IDDOperationLog iddOperation);

	}
}
