/*
 * An insulin delivery service that takes characteristic-change notifications through an
 * event-handler-shaped method.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
	public interface IInsulinDeliveryService : IBLEService
	{
		void OnCharacteristicChanged (object sender, OnCharacteristicChangedEventArgs onCharacteristicChangedEventArgs);
	}
}
