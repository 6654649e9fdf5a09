/*
 * Keeps a deny list of device addresses as a JSON string array in user preferences, under
 * IDDBlackListKey. Lookups and registrations both reread and deserialize the stored list, and a
 * registration writes the whole list back, so the stored string is the only state. Failures to
 * read or parse are logged and treated as an empty list. Failures to serialize or write are logged
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Core.Dispatch;
using LANBEREX.BLE.Mobile.Core.Interfaces;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using Newtonsoft.Json;
using Errors = LANBEREX.BLE.Mobile.Logging.Errors;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class IDDDeviceDoorMan : IBleDeviceDoorMan
    {
        public static readonly string IDDBlackListKey = "IddBlackList";
        private readonly IBleUserPreferences _bleUserPreferences;

        public IDDDeviceDoorMan(IBleUserPreferences bleUserPreferences)
        {
            _bleUserPreferences = bleUserPreferences;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match through List.Contains. A null or empty address, or a
        /// list that cannot be read, gives false.
        /// </summary>
        public bool IsRegistedToBlacklist(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            var registeredCoppaDevices = GetDenyList();
            if (!registeredCoppaDevices.Any())
            {
                return false;
            }

            return registeredCoppaDevices.Contains(address);
        }

        /// <summary>
        /// There is no duplicate check, so registering the same address twice stores it twice. If
        /// the stored list cannot be read or parsed, the empty list is extended and written back,
        /// which replaces the stored value with only this address.
        /// </summary>
        public IList<string> RegisterDeviceToBlackList(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentNullException($"{this}: Cannot store null or empty device address");
            }

            var denyList = GetDenyList();
            denyList.Add(address);
            SetDenyList(denyList);

            foreach (var item in denyList)
            {
                BleLogger.Debug($"{this} RegisterDeviceToBlackList Item: {item}");
            }

            return denyList;
        }

        /// <summary>
        /// Returns an empty list when preferences hold no value under the key, when the read
        /// throws, or when the JSON will not deserialize.
        /// </summary>
        private List<string> GetDenyList()
        {
            List<string> list = new List<string>();
            string jsonContent;
            try
            {
                jsonContent = _bleUserPreferences.GetString(IDDBlackListKey, string.Empty);
                if (string.IsNullOrEmpty(jsonContent))
                {
                    return list;
                }
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Services.GetDenyListFailure, e: ex);
                return list;
            }

            try
            {
                list = JsonConvert.DeserializeObject<List<string>>(jsonContent);
            }
            catch (JsonException jex)
            {
                BleLogger.Error(Errors.Services.DeserializeDenyListWithJsonExceptionFailure, e: jex);
                list = new List<string>();
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Services.DeserializeDenyListWithGeneralExceptionFailure, e: ex);
                list = new List<string>();
            }

            return list;
        }

        private void SetDenyList(List<string> denyList)
        {
            // An empty list is never written, so this method cannot clear the stored list;
            // registration always passes at least one entry.
            if (!denyList.Any())
            {
                return;
            }

            string serializedList;

            try
            {
                serializedList = JsonConvert.SerializeObject(denyList);
            }
            catch (JsonException jex)
            {
                BleLogger.Error(Errors.Services.SerializeDenyListWithJsonExceptionFailure, e: jex);
                throw jex;
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Services.SerializeDenyListWithGeneralExceptionFailure, e: ex);
                throw ex;
            }

            try
            {
                _bleUserPreferences.SetString(IDDBlackListKey, serializedList);
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Services.SaveDenyListFailure, e: ex);
                // A write failure reaches the caller of RegisterDeviceToBlackList after it is
                // logged.
                throw ex;
            }
        }
    }
}
