/*
 * Observer channel: Broadcast pushes each characteristic-change callback to the observers
 * registered through Subscribe.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Dispatch
{
    public interface IIddUpdateChannel
    {
        IDisposable Subscribe(IObserver<CharacteristicChangedCallback> observer);
        void Broadcast(CharacteristicChangedCallback iddStatusReport);
    }
}
