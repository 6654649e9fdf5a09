namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Retry configuration for Ble events such as reads/writes which have not received a response from the native platform
    /// </summary>
    public class BLEEventRetryConfig
    {
        /// <summary>
        /// Count is increased by the caller and is only put back to 0 by Reset.
        /// </summary>
        public int Count { get; set; }
        public int Timer { get; set; }
        /// <summary>
        /// Defaults to 3 attempts when no maximum is given; it can be changed only through the
        /// constructor.
        /// </summary>
        public uint MaxAttempts { get; private set; } = 3;

        public BLEEventRetryConfig()
        {
        }

        public BLEEventRetryConfig(uint maxAttempts)
        {
            this.MaxAttempts = maxAttempts;
        }

        public void Reset()
        {
            Count = 0;
        }
    }
}
