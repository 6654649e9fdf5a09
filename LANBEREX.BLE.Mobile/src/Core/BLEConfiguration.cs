using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEConfiguration
    {
        #region Constructor

        /// <summary>
        /// Only the constructor taking the preferences interface assigns this field; the other
        /// constructor leaves it null, so load and save reach preferences only through an instance
        /// built with the preferences constructor.
        /// </summary>
        readonly IBleUserPreferences _userPreferences;
        string _storedPreferenceKey;
        /// <summary>
        /// This constructor leaves the key, the known address list and the service map unset, so
        /// lookups, saves and AddService fail until they are filled in.
        /// </summary>
        public BLEConfiguration(IBleUserPreferences userPreferences)
        {
            _userPreferences = userPreferences;
        }


        #endregion
        
        #region Properties
        
        public string PrimaryServiceUUID { get; set; }

        public Dictionary<string, BLEService> Services { get; set; }


        /// <summary>
        /// These are the addresses of devices that the user has chosen to remember
        /// </summary>
        public List<string> KnownDeviceAddresses { get; set; }

        /// <summary>
        /// AllowDiscovery is set to true when the user has to open a form that allows them to manually 
        /// discover devices
        /// </summary>
        public bool AllowDiscovery { get; set; }

        /// <summary>
        /// AutoConnectKnownDevices is set to true when the user 
        /// can be automatically connected without doing anything in the UI
        /// </summary>
        public bool AutoConnectKnownDevices { get; set; }

        /// <summary>
        /// How long to wait in milliseconds before re-connecting if a device is automatically disconnected.
        /// </summary>
        public int AutoReconnectMaxWaitMillis { get; set; }

        /// <summary>
        /// How long to wait in milliseconds before scanning times out.
        /// </summary>
        public int ScanTime { get; set; }

        /// <summary>
        /// Whether the device is setup to require a managed pairing with bond
        /// </summary>
        public bool RequiresBond { get; set; } = false;

        public bool ApplyBlackListToOldDevices { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Public constructor for a BLE device
        /// </summary>
        /// <param name="storedPrefKey">The Key used to save and reload known devices to/from 
        /// device preferences</param>
        public BLEConfiguration(String storedPrefKey)
        {
            // An empty key passes this check; only null is rejected.
            if (storedPrefKey == null)
            {
                throw new ArgumentNullException("storedPrefKey", "Stored Device Key is Required");
            }

            //set by the Factory...
            _storedPreferenceKey = storedPrefKey;

            //note -- if a device is selected it will not be in this list
            KnownDeviceAddresses = new List<string>();

            Services = new Dictionary<string, BLEService>();

            AutoReconnectMaxWaitMillis = 5000;

            ScanTime = 10000;
        }

        //load previously saved devices
        void LoadPairedDevices()
        {
            // Addresses are stored as a single comma-separated string under the preference key,
            // for example "AA:BB,CC:DD".
            String paired = _userPreferences.GetString(_storedPreferenceKey, "");

            // A missing or empty stored value leaves the current list untouched rather than
            // clearing it.
            if (paired == null || !(paired.Length > 0)) return;
            
            foreach (string deviceAddress in paired.Split(','))
            {
                // Blank entries, such as the one produced by a trailing comma, are skipped, but
                // non-blank entries are added untrimmed, so " AA" and "AA" count as different
                // addresses.
                if (deviceAddress != null && deviceAddress.Trim().Length > 0)
                {
                    // Duplicate entries in storage are collapsed to one, and addresses already in
                    // memory are kept.
                    if (!KnownDeviceAddresses.Contains(deviceAddress))
                    {
                        KnownDeviceAddresses.Add(deviceAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if this address has been saved (remembered).
        /// </summary>
        public bool IsRemembered(string address)
        {
            return KnownDeviceAddresses.Contains(address);
        }

        /// <summary>
        /// Save previously paired addresses to storage.
        /// </summary>
        void SavePairedDevices()
        {
            // The whole list is rewritten on every change, so storage always mirrors the in-memory
            // list, including any addresses added directly to the list. A configuration built
            // without preferences keeps its list in memory only.
            _userPreferences?.SetString(_storedPreferenceKey, string.Join(",", KnownDeviceAddresses.ToArray()));
        }

        /// <summary>
        /// Adds a device address that can be connected to.  Remembered device (trusted) 
        /// addresses can be automatically connected to when the app loads.
        /// </summary>
        public void AddRememberedDeviceAddress(string address)
        {
            // Adding an address that is already known still rewrites storage but never creates a
            // duplicate.
            if (!KnownDeviceAddresses.Contains(address))
            {
                KnownDeviceAddresses.Add(address);
            }

            SavePairedDevices();
        }

        /// <summary>
        /// Removes a device address, so that it is no longer remembered.  Remembered device (trusted) 
        /// addresses can be automatically connected to when the app loads.
        /// </summary>
        public void RemoveRememberedDeviceAddress(string address)
        {
            // Removes every exact, case-sensitive match; an unknown address leaves the list
            // unchanged but storage is still rewritten.
            KnownDeviceAddresses.RemoveAll(item => item.Equals(address));

            SavePairedDevices();
        }
        #endregion
        
        #region Add Service Definitions

        /*==============================================
         * SERVICE DEFINITIONS
         * [x] add new service definition
         * [x] create new service based on this one
         ==============================================*/

        /// <summary>
        /// Adds a new service and all its characteristics to this device definition.
        /// </summary>
        /// <param name="service">Service is BLEService object</param>
        public void AddService(BLEService service)
        {
            // Services are keyed by the lower-case UUID string, so a second service with the same
            // UUID is ignored instead of throwing, and the first definition wins.
            if (Services.ContainsKey(service.UUID.ToString().ToLower())) return;
            
            Services.Add(service.UUID.ToString().ToLower(), service);
        }

        /// <summary>
        /// Create a new service definition based on this service definition
        /// </summary>
        /// <returns></returns>
        public BLEConfiguration CopyServiceDefinition()
        {
            // The copy shares the preference key but starts with an empty known address list, and
            // it has no preferences instance.
            BLEConfiguration copiedServiceDefinition = new BLEConfiguration(_storedPreferenceKey)
            {
                PrimaryServiceUUID = PrimaryServiceUUID
            };

            foreach (BLEService service in this.Services.Values)
            {
                copiedServiceDefinition.AddService(service.Copy());
            }

            // Only discovery, bond and auto-connect flags carry over; reconnect wait, scan time
            // and ApplyBlackListToOldDevices take the constructor defaults or their type defaults.
            copiedServiceDefinition.AllowDiscovery = AllowDiscovery;
            copiedServiceDefinition.RequiresBond = RequiresBond;
            copiedServiceDefinition.AutoConnectKnownDevices = AutoConnectKnownDevices;

            return copiedServiceDefinition;
        }
        #endregion
    }
}
