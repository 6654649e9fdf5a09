/*
 * Unsubscribes one observer by removing it from the observer list the channel broadcasts from. The
 * list is held by reference, so the removal takes effect on the channel itself.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core.Dispatch
{
    public class IddUpdateDispatchToken : IDisposable
    {
        private IList<IObserver<CharacteristicChangedCallback>> _observers;
        private IObserver<CharacteristicChangedCallback> _observer;

        public IddUpdateDispatchToken(IList<IObserver<CharacteristicChangedCallback>> observers, IObserver<CharacteristicChangedCallback> observer)
        {
            _observers = observers;
            _observer = observer;
        }

        public void Dispose()
        {
            if (_observer != null)
            {
                // A repeated Dispose finds nothing to remove and changes nothing.
                _observers?.Remove(_observer);
            }
        }
    }
}
