namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// BLE scan configuration options containing additional information important for the scan operation.
    /// </summary>
    public class BLEScanConfig
    {
        /// <summary>
        /// Default scan interval for bluetooth scan operations.
        /// </summary>
        private const int _defaultScanInterval = 10000;

        /// <summary>
        /// The filter configuration for the scan operation.
        /// </summary>
        public BLEScanFilter Filter { get;  private set; } = null;

        /// <summary>
        /// The delay in ms between scan operations given the scan timed out from the previous operation.
        /// </summary>
        public int ScanInterval { get; set; } = _defaultScanInterval;

        /// <summary>
        /// The delay in ms between scan operation callbacks.
        /// </summary>
        public int CallbackDelay;

        /// <summary>
        /// The number of allowed retries for the scan operation before an error is reported if the specified scan operation fails.
        /// </summary>
        public BLEEventRetryConfig Retry { get; set; }

        /// <summary>
        /// Flag determining whether the scan operation will attempt to optimize power consumption.
        /// </summary>
        public bool PowerOptimized { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BLEScanConfig()
        {
            // Every constructor creates a retry configuration, so Retry is never null after
            // construction.
            Retry = new BLEEventRetryConfig();
        }

        /// <summary>
        /// Creates a BLE scan configuration with a specific filter to reduce unwanted scan operation results.
        /// </summary>
        /// <param name="filter">The filter configuration to reduce undesired scan results.</param>
        public BLEScanConfig(BLEScanFilter filter)
        {
            // Filter may be null here, which the parameterless constructor also leaves it as.
            Filter = filter;
            Retry = new BLEEventRetryConfig();
        }

        /// <summary>
        /// Creates a BLE scan configuration with a specific filter to reduce unwanted scan operation results and a retry configuration.
        /// </summary>
        /// <param name="filter">The filter configuration to reduce undesired scan results.</param>
        /// <param name="retries">The number of retries to attempt if the operation fails</param>
        public BLEScanConfig(BLEScanFilter filter, uint retries)
        {
            Filter = filter;
            // The retry count is unsigned, so negative retry counts cannot be passed.
            Retry = new BLEEventRetryConfig(retries);
        }
    }
}
