/*
 * Lists the devices of one category grouped by manufacturer, lets the user expand a group and pick
 * a device, and runs that device's configuration. Navigation supplies the category, and each page
 * appearance reloads the groups from the device manager, replacing the bound collection on the
 * main thread. When the category holds exactly one device, a confirmation prompt is shown once per
 * view model. Selection from the command or the prompt goes through the static OnDeviceSelected,
 * which checks Bluetooth and location readiness before calling the device service's Configure.
 * ProcessDeviceServiceResult then navigates home or removes the device, and shows any message the
 * result carries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DeviceCategoryViewModel : BaseBDViewModel
    {
        readonly IDeviceManager _deviceManager;
        readonly INotificationService _notifier;
        private readonly ILocationServicesManager _locationServicesManager;
        private readonly IBLEDialogProvider _bleDialogs;
        private readonly ISystemInfoService _systemInfo;

        /// <summary>
        /// Set once the single-device prompt has been shown, so later page appearances reload the
        /// list without prompting again; only the constructor sets it back to false.
        /// </summary>
        private bool _hasPromptedSingleDevice = false;

        private DeviceCategory currentCategory = DeviceCategory.MEASUREMENT;
        public DeviceCategory Category
        {
            get => currentCategory;
            set => currentCategory = value;
        }

        public ObservableCollection<DeviceManufacturerGroup> AvailableDevices { get; set; } = new ObservableCollection<DeviceManufacturerGroup>();
        /// <summary>
        /// Built by LoadDevices from the category's devices, keyed by manufacturer; null when the
        /// device manager returns null.
        /// </summary>
        private ILookup<string, DeviceModel> deviceLookup;
        public ExclusiveAsyncCommand<DeviceModel> SelectDeviceCommand { get; private set; }
        public ExclusiveRelayCommand<DeviceManufacturerGroup> SelectManufacturerCommand { get; private set; }

        public DeviceCategoryViewModel(IDeviceManager deviceManager,
                                       INotificationService notificationService,
                                       ILocationServicesManager locationServicesManager,
                                       IBLEDialogProvider bleDialogs,
                                       ISystemInfoService systemInfoService)
        {
            _deviceManager = deviceManager;
            _notifier = notificationService;
            _locationServicesManager = locationServicesManager;
            _bleDialogs = bleDialogs;
            _systemInfo = systemInfoService;

            // The lambda passes the injected services to the static OnDeviceSelected, which takes
            // them as parameters because it has no instance state.
            SelectDeviceCommand = new ExclusiveAsyncCommand<DeviceModel>((deviceModel) =>
            {
                return OnDeviceSelected(deviceModel, _locationServicesManager, _bleDialogs, _systemInfo);
            });
            SelectManufacturerCommand = new ExclusiveRelayCommand<DeviceManufacturerGroup>(OnManufacturerSelected);

            this._hasPromptedSingleDevice = false;
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Unboxing cast: a parameter that is null or not a DeviceCategory throws here.
            var category = (DeviceCategory)parameters;
            Set(nameof(Category), ref currentCategory, category, false);
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Not awaited; any exception from loading is logged with this message instead of
            // reaching the caller.
            LoadDevices().ContinueWithExceptionLogging("Error Loading Devices");
        }

        private async Task LoadDevices()
        {
            // Stays false until the main-thread block below has replaced the groups.
            this.IsReady = false;

            List<DeviceModel> devices = this._deviceManager.AvailableDevicesByCategory(this.currentCategory);

            // ToLookup keeps manufacturers in first-seen order, so devices A (M1), B (M2), C (M1)
            // give groups M1 [A, C] and M2 [B].
            deviceLookup = devices?.ToLookup(dev => dev.Manufacturer,
                                             dev => dev);

            List<DeviceManufacturerGroup> groups = new List<DeviceManufacturerGroup>();
            if (devices != null && deviceLookup != null)
            {
                foreach (var grouping in deviceLookup)
                {
                    groups.Add(new DeviceManufacturerGroup(grouping.Key, grouping));
                }

                // A lone group is expanded so its devices are visible without a tap; the
                // IsExpanded setter moves its hidden items into the visible collection.
                if(groups != null && groups.Count == 1)
                {
                    groups[0].IsExpanded = true;
                }
            }

            // The bound collection is changed on the main thread; when devices is null it is
            // replaced with an empty list.
            this.InvokeOnMainThread(() =>
            {
                AvailableDevices.ReplaceAllItems(groups);
                this.RaisePropertyChanged("AvailableDevices");
                this.IsReady = true;
            });

            // Counts devices, not groups, so two devices from one manufacturer get no prompt even
            // though their single group is expanded.
            if (devices != null && devices.Count == 1 && !this._hasPromptedSingleDevice)
            {
                this._hasPromptedSingleDevice = true;
                var deviceName = devices[0].Name ?? BundleResourceManager.Translate("UnknownDeviceName");
                var addDeviceMessage = new AlertEventArgs()
                {
                    Title = BundleResourceManager.Translate("DevicesSectionAdd"),
                    Message = string.Format(BundleResourceManager.Translate("AddConfirmDeviceName"), deviceName),
                    Buttons = new List<AlertButtonConfig>()
                    {
                        new AlertButtonConfig(AlertButtonType.Confirm, BundleResourceManager.Translate("Ok"), null),
                        new AlertButtonConfig(AlertButtonType.Cancel, BundleResourceManager.Translate("CancelLbl"), null)
                    }
                };
                var response = await _notifier.AlertAsync(addDeviceMessage);
                // A null response or a cancel leaves the list as displayed and configures nothing.
                if (response != null && response.ButtonType == AlertButtonType.Confirm)
                {
                    await OnDeviceSelected(devices[0], this._locationServicesManager, this._bleDialogs, this._systemInfo);
                }
            }
        }

        /// <summary>
        /// With the adapter off, iOS 13 or later must first pass location configuration or the
        /// method returns; the Bluetooth-disabled dialog is then shown and Configure still runs.
        /// With the adapter on, location configuration must succeed before Configure. Devices that
        /// do not need Bluetooth go straight to Configure.
        /// </summary>
        public static async Task OnDeviceSelected(DeviceModel deviceModel, ILocationServicesManager locationManager, IBLEDialogProvider bleDialogs, ISystemInfoService sysInfo)
        {
            if (deviceModel.RequiresBluetooth)
            {
                var btManager = IoCRegistry.Locate<IBluetoothManager>();

                if (!btManager.IsBTAdapterEnabled)
                {
                    var sys = sysInfo;
                    int majorOSVersion = 0;

                    if (sys.IsIOSDevice())
                    {
                        var os = sys.GetOsVersion();
                        // Takes the text before the first dot, so "13.4.1" gives 13; unparseable
                        // text leaves 0, which skips the location check.
                        int.TryParse(os.Split('.')[0], out majorOSVersion);
                        if (majorOSVersion >= 13 && !await locationManager.TryToConfigureForBle())
                        {
                            return;
                        }
                    }

                    var deviceName = deviceModel.Name;
                    await bleDialogs.ShowBluetoothDisabled(deviceName);
                }
                else if (!await locationManager.TryToConfigureForBle())
                {
                    return;
                }
            }

            await ProcessDeviceServiceResult(await deviceModel.DeviceService.Configure(), deviceModel, false);
        }

        /// <summary>
        /// A null result does nothing. Home navigation takes precedence over the disconnect
        /// request. On disconnect the device is removed by identifier and the removal result is
        /// processed once with isDisconnect true, so a removal result asking to disconnect triggers
        /// one more Remove but no further processing of its result. The message is handled in every
        /// non-null case.
        /// </summary>
        public static async Task ProcessDeviceServiceResult(DeviceServiceResult result, DeviceModel device, bool isDisconnect)
        {
            if (result == null)
            {
                return;
            }

            if (result.NavigateHomeRequested)
            {
                IoCRegistry.Locate<IBDNavigationService>().NavigateTo<DashboardHomeViewModel>();
            }
            else if (result.DisconnectRequested)
            {
                var thirdPartyService = device.DeviceService;
                var deviceCleanupResult = await thirdPartyService.Remove(device.Identifier);

                if (!isDisconnect)
                {
                    await ProcessDeviceServiceResult(deviceCleanupResult, device, isDisconnect: true);
                }
            }

            var message = result.MessageToDisplay;
            if (!string.IsNullOrEmpty(message))
            {
                if (result.IsSuccess)
                {
                    // isDisconnect is passed through so the display can differ for results from
                    // removal.
                    ShowToastOrBasicPopup(result.MessageToDisplay, isDisconnect);
                }
                else
                {
                    ShowBasicPopup(message);
                }
            }
        }

        /// <summary>
        /// Toggling only flips the flag; the IsExpanded setter moves the devices in or out of view.
        /// </summary>
        private void OnManufacturerSelected(DeviceManufacturerGroup manufacturer)
        {
            manufacturer.IsExpanded = !manufacturer.IsExpanded;
        }

        /// <summary>
        /// Visible contents exist only while expanded; a collapsed group keeps its devices in
        /// _hiddenItems and is empty. Groups start collapsed and empty, so a new group shows
        /// nothing until IsExpanded is set.
        /// </summary>
        public class DeviceManufacturerGroup : ObservableCollection<DeviceModel>, INotifyPropertyChanged
        {
            private IEnumerable<DeviceModel> _hiddenItems;
            private string _manufacturer;
            private bool _isExpanded;

            public DeviceManufacturerGroup(string manufacturer, IEnumerable<DeviceModel> items)
            {
                this._hiddenItems = items;
                this._isExpanded = false;
                this._manufacturer = manufacturer;
            }

            public string Manufacturer
            {
                get => this._manufacturer;
                set
                {
                    // Equals compares null safely, and the change event fires only when the value
                    // differs.
                    if (!Equals(this._manufacturer, value))
                    {
                        this._manufacturer = value;
                        this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Manufacturer)));
                    }
                }
            }

            public bool IsExpanded
            {
                get => this._isExpanded;
                set
                {
                    if (this._isExpanded != value)
                    {
                        this._isExpanded = value;
                        if (this._isExpanded)
                        {
                            this.ReplaceAllItems(this._hiddenItems);
                        }
                        else
                        {
                            // The items are copied before Clear because Items is the live list
                            // that Clear empties; holding it directly would lose the devices.
                            this._hiddenItems = new List<DeviceModel>(this.Items);
                            this.Clear();
                        }
                        
                        // Raised after the items have moved, so listeners see the new contents
                        // when the flag changes.
                        this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
                    }
                }
            }
        }
    }
}
