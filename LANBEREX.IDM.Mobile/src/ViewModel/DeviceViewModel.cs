using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.IDM.Mobile.Collections.ObjectModel;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

using System.Linq;
using System.Collections.Specialized;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DeviceViewModel : BaseSettingsViewModel
    {
        #region Localization properties

        public String Title => BundleResourceManager.Translate("DevicesAndApps");

        public String NoDevicesConnectedText => BundleResourceManager.Translate("NoDevicesConnected");

        public String MyDevicesText => BundleResourceManager.Translate("DevicesSectionConnected");

        public String AvailableCategoriesText => BundleResourceManager.Translate("DevicesSectionAdd");

        #endregion

        #region Data Lists
        private bool isDeviceSelected;
        public ObservableCollection<DeviceModel> MyDevices { get; set; } = new ObservableCollection<DeviceModel>();

        private BDObservableCollection<DeviceCategoryModel> _availableCategories = new BDObservableCollection<DeviceCategoryModel>();
        public BDObservableCollection<DeviceCategoryModel> AvailableCategories
        {
            get
            {
                return _availableCategories;
            }
            set
            {
                _availableCategories = value;
                RaisePropertyChanged(nameof(AvailableCategories));
            }
        }
        #endregion

        #region Commands
        public ExclusiveRelayCommand<DeviceModel> SelectConnectedDeviceCommand { get; private set; }
       
        public ExclusiveRelayCommand<DeviceCategoryModel> SelectDeviceCategoryCommand { get; private set; }
        
        public ExclusiveAsyncCommand<DeviceMenuItem> SelectDeviceMenuItemCommand { get; private set; }

        public ExclusiveAsyncCommand<DeviceModel> SelectDeviceRemoveCommand { get; private set; }

        private readonly IDeviceManager _deviceManager;
        private readonly ILocationServicesManager _locationServiceManager;
        private readonly IBLEDialogProvider _bleDialogs;
        private readonly ISystemInfoService _systemInfo;

        #endregion

        #region  Construction/Initialization

        public DeviceViewModel(IDeviceManager deviceManager, ILocationServicesManager locationServicesManager, IBLEDialogProvider bleDialogs, ISystemInfoService systemInfoService)
        {
            _deviceManager = deviceManager;
            _locationServiceManager = locationServicesManager;
            _bleDialogs = bleDialogs;
            _systemInfo = systemInfoService;

			SelectConnectedDeviceCommand = new ExclusiveRelayCommand<DeviceModel>(OnConnectedDeviceSelected);
			SelectDeviceCategoryCommand = new ExclusiveRelayCommand<DeviceCategoryModel>(OnCategorySelected);
            SelectDeviceMenuItemCommand = new ExclusiveAsyncCommand<DeviceMenuItem>(OnMenuItemSelected);
            SelectDeviceRemoveCommand = new ExclusiveAsyncCommand<DeviceModel>(OnRemoveDevice);
        }

        private bool IsDebugMode() =>
#if DEBUG
                true;
#else
                false;
#endif

        public override void OnPageAppearing()
        {
            IsReady = false;
            base.OnPageAppearing();
            messageQueue?.Register<BluetoothProcessingMessage>(this, CheckBluetoothProcessing);

            if (!IsDebugMode() && !errorHandler.IsVerboseMode())
            {
                var glucoseMonitorModel = _deviceManager.ConnectedDevices.FirstOrDefault(d => d.Category == DeviceCategory.BLEBloodGlucoseMeter);
                if (glucoseMonitorModel != null)
                    _deviceManager.UnregisterConnectedDevice(glucoseMonitorModel);
            }

            _deviceManager.ConnectedDevices.CollectionChanged += OnConnectedDevicesListChanged;
            UpdateAllDevicesLists();
        }

        private void CheckBluetoothProcessing(BluetoothProcessingMessage obj)
        {
            foreach (DeviceCategoryModel category in AvailableCategories)
            {
                if(category.DisplayName == obj.DeviceName && category.ShowSubText != obj.IsProcessing)
                {
                    category.ShowSubText = obj.IsProcessing;
                    category.SubText = AppResources.BluetoothPairingInProcess;
                    AvailableCategories.ReportItemChange(category);
                }   
            }
        }

        /// <summary>
        /// Updates connected devices list and add device categories lists
        /// </summary>
        protected void UpdateAllDevicesLists()
        {
            InvokeOnMainThread(() =>
            {
                UpdateConnectedDevices();
                UpdateAvailableCategories();
                IsReady = true;
            });
        }

        /// <summary>
        /// Updates connected devices list
        /// </summary>
        private void UpdateConnectedDevices()
        {
            var devices = _deviceManager.ConnectedDevices?.OrderByDescending(dev => dev.Name)?.ToList();

            if (devices != null)
            {
                // Remove Health device if not enabled
                var appleProvider = devices.Where(a => a.DeviceTypeName == "HealthKit").FirstOrDefault();

                if (!IsAppleHealthKitEnabled && appleProvider != null)
                    devices.Remove(appleProvider);

                // Remove Google Fit if not enabled
                var googleFitProvider = devices.Where(a => a.DeviceTypeName == "googleFit").FirstOrDefault();

                if (!IsGoogleFitEnabled && googleFitProvider != null)
                    devices.Remove(googleFitProvider);
            }

            this.UpdateListPropertyIfChanged(MyDevices, devices, nameof(MyDevices));
        }

        public void UpdateAvailableCategories()
        {
            var availableCategories = GetAvailableCategories();
            this.UpdateListPropertyIfChanged(AvailableCategories, availableCategories, nameof(AvailableCategories));
        }

        /// <summary>
        /// Gets available device categories list
        /// </summary>
        public List<DeviceCategoryModel> GetAvailableCategories()
        {
            var availableCategories = _deviceManager.AvailableCategories();
            List<DeviceCategoryModel> tempModels = null;

            if (availableCategories != null && availableCategories.Count > 0)
            {
                tempModels = new List<DeviceCategoryModel>();
                foreach (var cat in availableCategories)
                {
                    var devicesForCategory = _deviceManager.AvailableDevicesByCategory(cat);

                    if (devicesForCategory == null || !devicesForCategory.Any())
                        continue;

                    if (!IsDebugMode() && !errorHandler.IsVerboseMode() && cat == DeviceCategory.BLEBloodGlucoseMeter)
                        continue;

                    foreach (var device in devicesForCategory)
                    {
                        // Skip adding Google Fit to category list if it isn't enabled
                        if (!IsGoogleFitEnabled && device.DeviceTypeName == "googleFit")
                            continue;

                        // Skip adding Health to category list if it isn't enabled
                        if (!IsAppleHealthKitEnabled && device.DeviceTypeName == "HealthKit")
                            continue;

                        tempModels.Add(new DeviceCategoryModel
                        {
                            Category = cat,
                            DisplayName = string.IsNullOrEmpty(device.Name) ? GetCategoryDisplayString(cat) : device.Name,
                            CustomIcon = device.CustomIcon,
                            ClickAction = () =>
                            {
                                if (device == null)
                                {
                                    //user selected a category
                                    navigationService.NavigateToModal<DeviceCategoryViewModel>(cat);
                                    return;
                                }

                                if (isDeviceSelected)
                                    return;
                                
                                isDeviceSelected = true;
                                // user selected a specific device
                                Task.Run(async () =>
                                {
                                    try
                                    {
                                        await DeviceCategoryViewModel.OnDeviceSelected(device, _locationServiceManager, _bleDialogs, _systemInfo);
                                    }
                                    finally
                                    {
                                        isDeviceSelected = false;
                                    }
                                });
                            },
                            ActionDisplayName = string.IsNullOrEmpty(device.ActionDisplayName) ?
                                devicesForCategory
                                .First(d => !string.IsNullOrWhiteSpace(d.ActionDisplayName))
                                .ActionDisplayName :
                                device.ActionDisplayName,
                            ShowSubText = device.Name == AppResources.GoogleFitDisplayText,
                            SubText = device.Name == AppResources.GoogleFitDisplayText ? AppResources.GoogleFitSubText : string.Empty
                        });
                    }
                }
            }

            var orderedDevices = tempModels?.OrderByDescending(dev => dev.DisplayName)?.ToList() ?? new List<DeviceCategoryModel>();
            tempModels = orderedDevices;

            return tempModels;
        }

        private string GetCategoryDisplayString(DeviceCategory category)
        {
            switch (category)
            {
                case DeviceCategory.BLEBloodGlucoseMeter:
                    return AppResources.DeviceCategoryBGM;
                case DeviceCategory.BLEInsulinPump:
                    return AppResources.DeviceCategoryInsulinPump;
                case DeviceCategory.Provider:
                    return AppResources.DeviceCategoryApp;
                default:
                    return null;
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            messageQueue?.Unregister<BluetoothProcessingMessage>(this);
            _deviceManager.ConnectedDevices.CollectionChanged -= OnConnectedDevicesListChanged;
        }

        private void OnConnectedDevicesListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null)
                throw new System.ArgumentException("DevicesViewModel.OnConnectedDevicesListChanged(): event args is null.", nameof(e));

            UpdateAllDevicesLists();
        }
        #endregion

        #region Command Handlers

        private void OnConnectedDeviceSelected(DeviceModel deviceModel)
        {
            // A previously connected device was selected; no additional settings are shown.
        }

        private void OnCategorySelected(DeviceCategoryModel categoryModel)
        {
            categoryModel.ClickAction();
        }

        private async Task OnMenuItemSelected(DeviceMenuItem menuItem)
        {
            try
            {
                if (menuItem == null)
                {
                    return;
                }

                var arg = new DeviceMenuItemActionParams
                {
                    Source = menuItem.Device
                };

                var result = await menuItem.Action(arg);

                if (result.DisconnectRequested)
                {
                    if (menuItem.Device == null)
                    {
                        Logger.Warn("menuItem.Device is unexpectedly null.");
                        return;
                    }

                    if (menuItem.Device.DeviceService==null)
                    {
                        Logger.Warn("menuItem.Device.DeviceService is unexpectedly null.");
                        return;
                    }

                 }

                await DeviceCategoryViewModel.ProcessDeviceServiceResult(result, menuItem.Device, false);
            }
            catch (Exception e)
            {
                LogWarn($"Exception when trying to unpair via Test Connection.", e);
            }
            finally
            {
                if (menuItem != null)
                {
                    menuItem.Device = null;
                }
            }
        }

        private async Task OnRemoveDevice(DeviceModel device)
        {
            try
            {
                var response = await device?.DeviceService.Remove(device.Identifier);
                await DeviceCategoryViewModel.ProcessDeviceServiceResult(response, device, true);
            }
            catch (Exception ex)
            {
                LogError("Error removing device", ex);
            }
        }

        #endregion

        #region Inner Classess

        public class DeviceCategoryModel
        {
            public DeviceCategory Category { get; set; }

            public String DisplayName { get; set; }

            public bool ShowSubText { get; set; }

            public String SubText { get; set; }

            public Action ClickAction { get; set; }

            public string CustomIcon { get; set; }

            public string ActionDisplayName { get; set; }

            public override bool Equals(object obj)
            {
                var item = obj as DeviceCategoryModel;

                if (item == null)
                {
                    return false;
                }

                return this.Category == item.Category && this.DisplayName == item.DisplayName;
            }

            public override int GetHashCode()
            {
                var hashCode = -2045080081;
                hashCode = hashCode * -1521134295 + this.Category.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DisplayName);
                return hashCode;
            }
        }

        #endregion
    }
}
