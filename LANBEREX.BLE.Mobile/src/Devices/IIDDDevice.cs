using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Devices.IDD;
using System;
using System.Threading.Tasks;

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
		/// <summary>
		/// Records a bolus that the pump has started.
		/// </summary>
		void AddDoseEvent (double amount, string id);
		/// <summary>
		/// Records how a bolus ended and saves it.
		/// </summary>
		Task FinalizeDose (string id, IDDBolusDoseStatus.CompleteStatus status, double amountDelivered, Exception exception, string errorMessage, int errorCode);

	}
}
