using System;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// One connected BLE device. It owns its peripheral, its advertisement data and its service
    /// template.
    /// </summary>
    public interface IBLEDevice : IDisposable
    {
        /// <summary>
        /// Set while a retry of the connection flow is running, so that a second retry is not
        /// started.
        /// </summary>
        bool ConnectionRetryInProgress { get; set; }
        bool RegisteredForAllUpdates { get; set; }

        IBLEPeripheral Peripheral{ get; set; }
        BLEAdvertisementData AdvData{ get; set; }

        BLEConfiguration ServiceTemplate { get; set; }

        event EventHandler<OnConnectionStateChangedEventArgs> OnConnectionChange;

        /// <summary>
        /// Raised once the post-connection setup completes, which is when IsReady becomes true.
        /// </summary>
        event EventHandler<OnConnectionStateChangedEventArgs> OnDeviceReady;

        /// <summary>
        /// A more vendor specific identifier, such as token on Android or MAC address on Windows and Apple
        /// </summary>
        string OSIdentifier { get; }
        bool IsPaired { get; set; }


        /// <summary>
        /// Determines if DeviceIsReady returned true, and OnDeviceReady event was fired, SetupPostConnection completed successfully (i.e. services disocvered etc)
        /// </summary>
        bool IsReady { get; }

        bool IsConnected { get; }

        /// <summary>
        /// Releases connection resources without starting a reconnect.
        /// </summary>
        void CleanupConnection();

        /// <summary>
        /// Called borrom the DeviceManager when ready to connect to BLEDevice Next_generation
        /// </summary>
        Task<bool> Connect();
        
        /// <summary>
        /// Matches a peripheral against the one this device wraps.
        /// </summary>
        bool Contains(IBLEPeripheral peripheral);
        
        /// <summary>
        /// Sets the state back to BLE_DEVICE_READY. so reconnection will be done in the next Connect call.  Does not automatically reconnect.  Used from the UI only.
        /// </summary>
        Task<IBleEvent> Disconnect(bool isHardDisconnect = true);

        Task<IBleEvent> DiscoverServices();


        /// <summary>
        /// Prepares the device for use after a connection has been made.
        /// </summary>
        Task<bool> MakeReady();

        /// <summary>
        /// Discovers services after a connection. It registers for notify and indicate updates only
        /// when the argument is true.
        /// </summary>
        Task<bool> SetupPostConnection(bool registerForNotifyIndicate);

        Task TriggerPairing();

        /// <summary>
        /// Persists the device record. The result reports whether saving succeeded.
        /// </summary>
        Task<bool> SaveDeviceDocument();


        Task RegisterForNotifications(BLECharacteristic characteristic);

        Task RegisterForAllNotifications();

        void DeregisterAllNotifications();
        /// <summary>
        /// Calls autoreconnect directly on IBLEPeriperhal object which will setup native CBConnect call
        /// </summary>
        void Reconnect();



        /// <summary>
        /// Repeats the connection flow after a failure. It waits delayMillisecond between tries,
        /// 500 ms by default, and can take the exception that triggered it.
        /// </summary>
        Task<bool> RetryConnectionFlow(bool registerForNotifyIndicate, int delayMillisecond = 500, Exception e = null);

        //API on your smart-device to request the specific connection priority
        bool RequestConnectionPriority(ConnectionPriority connectionPriority);

        //call the API on your smart-device to request the specific MTU value
        bool RequestMTU(int mtu);

        /// <summary>
        /// Raises OnDeviceReady from outside the normal setup flow.
        /// </summary>
        void InvokeDeviceReady();
    }
}
