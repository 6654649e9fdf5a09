/*
 * Tracks two observable lists of device models: those registered as available and those currently
 * connected. The category and per-category queries hide a connected model unless it supports
 * multiple connections. Connection is checked with DeviceModelCompareIgnoreId rather than default
 * equality. ExecuteConnectDevicesOnAppearing runs OnAppearing on the service of each connected
 * model and waits for all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;


using LANBEREX.BLE.Mobile.Integration.Model;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Integration.Devices
{
    public class DeviceManager : IDeviceManager
    {
        public ObservableCollection<DeviceModel> AvailableDevices { get; private set; }
        public ObservableCollection<DeviceModel> ConnectedDevices { get; private set; }
        public DeviceManager()
        {
            AvailableDevices = new ObservableCollection<DeviceModel>();
            ConnectedDevices = new ObservableCollection<DeviceModel>();
        }

        public void RegisterModel(DeviceModel model)
        {
            // Add does not check for duplicates, and Remove uses default equality, not the
            // comparer used by IsConnected.
            AvailableDevices.Add(model);
        }

        public void UnregisterModel(DeviceModel model)
        {
            AvailableDevices.Remove(model);
        }

        public void RegisterConnectedDevice(DeviceModel model)
        {
            ConnectedDevices.Add(model);
        }

        public void UnregisterConnectedDevice(DeviceModel model)
        {
            ConnectedDevices.Remove(model);
        }


        public List<DeviceCategory> AvailableCategories()
        {
            // Null entries are skipped. Distinct keeps categories in first-seen order. For
            // example, models of categories A, B, A give [A, B].
            return (AvailableDevices?.Where(dev =>
            {
                return ((dev != null) && (dev.SupportsMultipleConnections || !IsConnected(dev)));
            }).Select(dev => { return dev.Category; }).Distinct())?.ToList();
        }

        public List<DeviceModel> AvailableDevicesByCategory(DeviceCategory category)
        {
            // Sorting uses the upper-cased manufacturer and name joined into one string, so
            // ("Acme", "pump") sorts as "ACMEPUMP".
            return AvailableDevices?.Where(dev => dev.Category == category && (dev.SupportsMultipleConnections || !IsConnected(dev))).OrderBy(dev => dev.Manufacturer.ToUpper() + dev.Name.ToUpper())?.ToList();
        }


        public bool IsConnected(DeviceModel dev)
        {
            return ConnectedDevices.Contains(dev,new DeviceModel.DeviceModelCompareIgnoreId());
        }

        private bool IsAvailable(DeviceModel dev)
        {
            return AvailableDevices.Contains(dev, new DeviceModel.DeviceModelCompareIgnoreId());
        }

        public Task ExecuteConnectDevicesOnAppearing()
        {
            if(ConnectedDevices != null)
            {
                List<Task> onAppearingList = new List<Task>();

                foreach(var connectedDevice in ConnectedDevices)
                {
                    // A model without a DeviceService adds an already completed task, so it never
                    // holds up the wait.
                    Task onAppearing = connectedDevice.DeviceService?.OnAppearing() ?? Task.CompletedTask;
                    onAppearingList.Add(onAppearing);
                }

              // Task.WhenAll completes when every task has finished and faults if any of them
              // faults. An empty list completes at once.
              return Task.WhenAll(onAppearingList);
            }

            return Task.CompletedTask;
        }

    }
}
