/*
 * Represents the Insulin Delivery service (0x183A). Each characteristic-changed event it receives
 * is forwarded, as its value and characteristic UUID, to the IIddUpdateChannel given at
 * construction.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class InsulinDeliveryService : BLEService, IInsulinDeliveryService
        
    {
        
        private readonly IIddUpdateChannel _iddUpdateChannel;
        public const string SERVICE_IDD = "0000183A-0000-1000-8000-00805f9b34fb";
        public InsulinDeliveryService(IIddUpdateChannel iddUpdateChannel) : base(Guid.Parse(SERVICE_IDD))
        {
            _iddUpdateChannel = iddUpdateChannel;
        }

        public void OnCharacteristicChanged(object sender, OnCharacteristicChangedEventArgs onCharacteristicChangedEventArgs)
        {
            try
            {
                _iddUpdateChannel.Broadcast(new CharacteristicChangedCallback(onCharacteristicChangedEventArgs.Value, onCharacteristicChangedEventArgs.Uuid));
            }
            catch (Exception ex)
            {
                // A failure in Broadcast is logged with this object's ToString and swallowed, so
                // the exception does not reach whoever raised the event.
                BleLogger.Error(Errors.Services.ReceiveBLENotificationBroadcastToUpdateChannelFailure,
                    new Dictionary<string, string>()
                    {
                        { "{this class name}", ToString() }
                    }, ex, null);
            }
        }
    }


}
