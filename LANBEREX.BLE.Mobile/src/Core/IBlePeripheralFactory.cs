namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Concrete wrapper for providing access to decoupled Blestatus singleton
    /// </summary>
    public interface IBlePeripheralFactory
    {
        /// <summary>
        /// Returns the peripheral that is connected at the moment of the call.
        /// </summary>
        IBLEPeripheral CreateCurrentlyConnectedPeripheral();
    }
}
