/*
 * Declares management of third-party devices and apps: listing, connecting, syncing one or all,
 * and disconnecting. It also declares a status computation for display and an OnStatusUpdate event
 * that carries the same status type. The service is disposable.
 */
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public interface IDevicesAndAppsService : IDisposable
    {
        Task<List<ThirdPartyDeviceApp>> GetConnectedDevicesAndApps();
        Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp);
        Task Sync(ThirdPartyDeviceApp deviceApp);
        Task Disconnect(ThirdPartyDeviceApp deviceApp);
        ThirdPartyDeviceAppStatusUI UpdateStatus(ThirdPartyDeviceApp deviceApp);
        event Action<ThirdPartyDeviceAppStatusUI> OnStatusUpdate;
        Task SyncAll();
    }

    /// <summary>
    /// The data kinds in use: blood glucose and steps.
    /// </summary>
    public enum ThirdPartyDataType { BG, Steps }
}
