using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using Errors = LANBEREX.BLE.Mobile.Logging.Errors;

namespace LANBEREX.BLE.Mobile.Core.Dispatch
{
    /// <summary>
    /// This class implements a mechanism to relay a data update to any registered observers.
    /// Example use case is the operting system receives a notification update with a payload
    /// and then the operation broadcasts the data to other objects that might have interest in it. 
    /// </summary>
    public class IddUpdateChannel : IIddUpdateChannel
    {
        private List<IObserver<CharacteristicChangedCallback>> _observers;

        public IddUpdateChannel()
        {
            _observers = new List<IObserver<CharacteristicChangedCallback>>();
        }

        /// <summary>
        /// Broadcasts supplied data to all observers of this channel
        /// </summary>
        /// <param name="iddStatusReport">Idd status report.</param>
        public void Broadcast(CharacteristicChangedCallback iddStatusReport)
        {
            BleLogger.Debug($"{this}:Broadcast Num Observers{_observers.Count}");

            // With no observers the broadcast ends after the debug line.
            if (!_observers.Any())
            {
                return;
            }

            // Iterates over a copy so an observer can dispose its token during OnNext without
            // breaking the loop over the live list.
            foreach (IObserver<CharacteristicChangedCallback> observer in new List<IObserver<CharacteristicChangedCallback>>(_observers))
            {
                try
                {
                    BleLogger.Debug($"{this}Broadcast Observer: {observer}");
                    observer.OnNext(iddStatusReport);
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Errors.Services.BroadcastNotificationToObserversFailure, e: ex);
                    observer.OnError(ex);
                }
            }
        }

        /// <summary>
        /// Registers a new observers in order be notified of updates by this channel
        /// </summary>
        /// <returns>Dispose token to unregister the observer</returns>
        /// <param name="observer">Observer.</param>
        public IDisposable Subscribe(IObserver<CharacteristicChangedCallback> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException("Observer of idd must not be null");
            }

            if (_observers == null)
            {
                _observers = new List<IObserver<CharacteristicChangedCallback>>();
            }

            if (_observers.Contains(observer))
            {
                BleLogger.Debug($"{this}Broadcast Observer Already Contains: {observer}");
                // A duplicate subscription returns null rather than a token, so callers must check
                // for null before disposing.
                return null;
            }

            // add the observer
            BleLogger.Debug($"{this}Broadcast Observer Adding New Observer: {observer}");
            _observers.Add(observer);

            // return a dispose for the caller to unregister with
            return new IddUpdateDispatchToken(_observers, observer);
        }
    }
}
