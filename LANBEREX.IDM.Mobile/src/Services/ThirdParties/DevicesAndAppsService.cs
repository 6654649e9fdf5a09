/*
 * Routes third-party device and app operations to a handler chosen by the item's type, and reads
 * the user's saved device and app list from the document repository. Connect and Disconnect both
 * go through UpdateDeviceStatus, which takes the base-class lock, turns failures into
 * DevicePairingResult codes and releases the lock in finally. GetConnectedDevicesAndApps takes the
 * same lock, while UpdateStatus and Sync call the handler without it. SyncAll is serialised by its
 * own init semaphore and checks IsInitialized before doing anything. Dispose clears that flag, so
 * later SyncAll calls log and return.
 */
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class DevicesAndAppsService : ServiceBase, IDevicesAndAppsService, IDisposable
    {
        /// <summary>
        /// Holds at most one handler per supported type. Lookups index by DetailedType, so a type
        /// with no registered handler throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<ThirdPartySupportedDevicesApps, DevicesAndAppsServiceBase> DevicesApps;

        private IDeviceManager DeviceManager { get; }
        public event Action<ThirdPartyDeviceAppStatusUI> OnStatusUpdate;

        /// <summary>
        /// SyncAll returns early while this is false, and Dispose sets it back to false.
        /// </summary>
        private bool IsInitialized { get; set; } = false;
        private bool IsDisposed { get; set; } = false;

        /// <summary>
        /// The semaphore that is used for the init locking.
        /// </summary>
        protected readonly SemaphoreSlim initSemaphore = new SemaphoreSlim(1, 1);

        public DevicesAndAppsService(IErrorHandler errorHandler, IDeviceManager deviceManager) : base(errorHandler)
        {
            DevicesApps = new Dictionary<ThirdPartySupportedDevicesApps, DevicesAndAppsServiceBase>();
            DeviceManager = deviceManager;
            // The handler gets its native and API services from the IoC registry and shares this
            // instance's device manager. Register then keys it by the handler's own Type.
            Register(new CaldaraDeviceService(errorHandler, IoCRegistry.Locate<ICaldaraNativeService>(), IoCRegistry.Locate<ICaldaraService>(), DeviceManager));

        }

        /// <summary>
        /// The first handler registered for a type is kept. A later one with the same Type is
        /// ignored instead of making Dictionary.Add throw.
        /// </summary>
        private void Register(DevicesAndAppsServiceBase devicesAndAppsService)
        {
            if (!DevicesApps.ContainsKey(devicesAndAppsService.Type))
            {
                DevicesApps.Add(devicesAndAppsService.Type, devicesAndAppsService);
            }
        }

        /// <summary>
        /// Reads the user's ThirdPartyDeviceAppSet while holding the lock. If no set is stored yet,
        /// it creates and saves one holding the current empty list. The result is an empty list
        /// when there is no user or when any step throws; the error is logged and the lock is still
        /// released.
        /// </summary>
        public async Task<List<ThirdPartyDeviceApp>> GetConnectedDevicesAndApps()
        {
            await Lock();

            var DevicesAndApps = new List<ThirdPartyDeviceApp>();
            try
            {                
                var user = UserProfileService.GetUserDocUnsafe();
                if (user != null)
                {
                    var setDevicesApps = await Repo.GetAsync<ThirdPartyDeviceAppSet>(ThirdPartyDeviceAppSet.CreateId(user?.Id));
                    if (setDevicesApps == null)
                    {
                        // The new set takes the same list instance that this method would
                        // otherwise return.
                        setDevicesApps = new ThirdPartyDeviceAppSet(user) { DevicesAndApps = DevicesAndApps };
                        await Repo.SaveAsync(setDevicesApps);
                    }
                    DevicesAndApps = setDevicesApps.DevicesAndApps;
                }
            }
            catch (Exception e)
            {
                LogError("Error while getting thirdparty devices apps from CB", e);
            }
            finally
            {
                ReleaseLock();
            }

            return DevicesAndApps;
        }


        public ThirdPartyDeviceAppStatusUI UpdateStatus(ThirdPartyDeviceApp deviceApp)
        {
            // Runs without the lock. An unregistered DetailedType throws to the caller.
            return DevicesApps[deviceApp.DetailedType].UpdateStatus(deviceApp);
        }
        public async Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp)
        {
            return await UpdateDeviceStatus(deviceApp, true);
        }
        public Task Sync(ThirdPartyDeviceApp deviceApp)
        {
            // Also runs without the lock, and handler exceptions reach the caller unchanged.
            return DevicesApps[deviceApp.DetailedType].Sync(deviceApp);

        }
        public async Task Disconnect(ThirdPartyDeviceApp deviceApp)
        {
            await UpdateDeviceStatus(deviceApp, false);
        }

        /// <summary>
        /// A true status connects and returns the handler's result. A false status disconnects,
        /// sends an analytics event and returns Success. A missing handler throws inside the try,
        /// so it comes back as UnknownError. A TimeoutException becomes Timeout without logging;
        /// any other exception is logged and becomes UnknownError.
        /// </summary>
        private async Task<DevicePairingResult> UpdateDeviceStatus(ThirdPartyDeviceApp deviceApp, bool status)
        {
            var result = new DevicePairingResult(DevicePairingResult.StatusCode.Success);
            await Lock();
            try
            {
                if (status)
                {
                    result = await DevicesApps[deviceApp.DetailedType].Connect(deviceApp);
                }
                else
                {
                    await DevicesApps[deviceApp.DetailedType].Disconnect(deviceApp);

                    var eventProperties = new Dictionary<string, string>
                            {
                                { "Device Name", deviceApp?.Name },
                                { "Device Type", deviceApp?.DetailedType.ToString() },
                                { "Device Brand", deviceApp?.Brand },
                                { "Last Sync", deviceApp?.LastSyncedOn.ToString() }
                            };

                    // The event is only sent after the handler's Disconnect finishes without
                    // throwing.
                    AnalyticsService.TrackEventInBackground("Integration - Disconnected", eventProperties); 

                    result = new DevicePairingResult(DevicePairingResult.StatusCode.Success);
                }               
            }
            catch (TimeoutException te)
            {
                result = new DevicePairingResult(DevicePairingResult.StatusCode.Timeout, null, te);
            }
            catch (Exception e)
            {
                LogError("Error while updating thirdparty devices apps status", e);
                result = new DevicePairingResult(DevicePairingResult.StatusCode.UnknownError, null, e);
            }
            finally
            {
                ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Must be paired with ReleaseInitLock. With a count of one, a second SyncAll waits until
        /// the first one releases.
        /// </summary>
        protected virtual async Task LockInit()
        {
            await initSemaphore.WaitAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Releases the init lock. This is a convenience method meant for inheritors only.
        /// </summary>
        protected virtual void ReleaseInitLock()
        {
            initSemaphore.Release();
        }


        /// <summary>
        /// Keeps entries that are non-null, of BGM type and Connected. The whole result is null
        /// only if the loaded list is null.
        /// </summary>
        private async Task<List<ThirdPartyDeviceApp>> GetConnectedBgmDevices()
        {
            var DevicesAndApps = await GetConnectedDevicesAndApps();
            return DevicesAndApps?.Where(device => device != null && device.DetailedType == ThirdPartySupportedDevicesApps.BGM && device.Status == ThirdPartyDeviceAppStatus.Connected).ToList();
        }

        /// <summary>
        /// Works under the init lock: it checks initialisation, loads the connected BGM entries,
        /// then walks them. Each entry has its own try, so one failing item is logged and the loop
        /// continues. Any failure outside the loop goes to the outer catch, and the init lock is
        /// released in finally.
        /// </summary>
        public async Task SyncAll()
        {
            await LockInit();
            try
            {
                if (!IsInitialized)
                {
                    Logger.Error("DevicesAndAppsService attempt to sync uninitialized service");
                    return;
                }
                var connectedBgmDevices = await GetConnectedBgmDevices();
                if (connectedBgmDevices == null)
                {
                    return;
                }

                foreach (var device in connectedBgmDevices)
                {
                    try
                    {
                        //We dont allow to Sync for bluetooth devices on AppStart but with ActivateAction
                        if (device.DetailedType == ThirdPartySupportedDevicesApps.BGM) { continue; }
                        await Sync(device);
                    }
                    catch (Exception e)
                    {
                        // Exception.Data.Add throws if the key is already present. That throw
                        // escapes the inner catch and is logged by the outer one, which ends the
                        // loop.
                        e.Data.Add("DetailedType", device.DetailedType);
                        Logger.Error("Error syncing DevicesAndAppsService", e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Cannot SyncAll DevicesAndAppsService", e);
            }
            finally
            {
                ReleaseInitLock();
            }
        }

        /// <summary>
        /// Calling it again is a no-op. It only resets the two flags and releases nothing.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            
            IsInitialized = false;
            IsDisposed = true;
        }
    }
}
