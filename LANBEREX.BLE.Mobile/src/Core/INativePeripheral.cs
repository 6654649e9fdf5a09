namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// The low-level native operations that start GATT requests. Their results arrive through
    /// callbacks rather than return values.
    /// </summary>
    public interface INativePeripheral
    {
        void NativeStartReadCharacteristic(BLECharacteristic characteristic);

        void NativeStartWriteCharacteristic(BLECharacteristic characteristic, byte[] value);

        void NativeStartWriteDescriptor(IBLEDescriptor descriptor, byte[] value);

        void NativeStartServiceDiscovery();

        void NativeConnect();

        /// <summary>
        /// For Apple in particular only: API-level identifier for a peripheral, used for reconnectiong.
        /// </summary>
        string Identifier { get; }
    }
}
