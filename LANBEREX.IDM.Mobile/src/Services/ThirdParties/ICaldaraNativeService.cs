/*
 * Defines the bridge that a platform implements around the native glucose meter SDK. It covers
 * session start, Bluetooth status, pairing, passive reading by device id, permission results, and
 * events reporting status and parsed readings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    using LANBEREX.IDM.Mobile.Model.Logging;

    /// <summary>
    /// Platform bridge to the native Caldara SDK, covering session, pairing, passive reading and
    /// permission callbacks.
    /// </summary>
    public interface ICaldaraNativeService
    {
        void InitSession(string caldaraUserId, CaldaraOptions caldaraOptions, string caldaraUserMobileToken, LogDataInputRange bgInputRangeMgdl);
        ThirdPartyDeviceAppStatusUI UpdateBLEStatus();
        Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp);
        void EnsurePassiveReading(List<int> deviceIds);
        void RemoveFromPassiveReading(int deviceId);
        /// <summary>
        /// The optional key-value pair reaches TrackInsights as an extra analytics property.
        /// </summary>
        event Action<ThirdPartyDeviceAppStatusUI, KeyValuePair<string, string>?> OnStatusUpdate;
        /// <summary>
        /// Returns a Task so that the handler, SaveReadings in the device service, can do its work
        /// asynchronously.
        /// </summary>
        event Func<List<(BDQuantity reading, DateTimeOffset timeStamp)>, Task> OnReadingsParsed;
        void OnRequestPermissionsResult(int requestCode, object permissions, object grantResults);
    }
}
