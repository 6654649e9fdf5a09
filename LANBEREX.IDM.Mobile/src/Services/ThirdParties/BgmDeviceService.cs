/*
 * Registers a blood glucose meter model with DeviceManager and opens the pairing screen when the
 * user configures it. CreateAndInitialize builds a service for one meter type and runs Initialize.
 * Initialize reads the app configuration and stops early in two cases: when "bg-log-enabled" is
 * true, or when the supported device id list is null or empty. Otherwise it registers a model from
 * CreateBgmDeviceModel. Configure builds the same model, sends a ThirdPartyDeviceApp record on the
 * message queue and navigates to ConnectBGDeviceViewModel for a DeviceServiceResult. Only
 * AccuChekGuide yields a model; every other type throws from CreateBgmDeviceModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class BgmDeviceService : ServiceBase, IDeviceService
    {
        public enum BgmDeviceServiceType { AccuChekAvivaConnect, AccuChekGuide, AccuChekGuideMe };

        /// <summary>
        /// Decides the manufacturer and name that CreateBgmDeviceModel puts on the model. It is set
        /// once by the constructor.
        /// </summary>
        public BgmDeviceServiceType BgmType;
        /// <summary>
        /// The new instance is not returned to the caller. The returned task is already complete,
        /// because Initialize runs synchronously.
        /// </summary>
        public static Task CreateAndInitialize(BgmDeviceServiceType bgmType)
        {

            BgmDeviceService service = new BgmDeviceService(bgmType);
            service.Initialize();

            return Task.CompletedTask;
        }

        public BgmDeviceService(BgmDeviceServiceType bgmType)
        {
            BgmType = bgmType;
        }

        public void Initialize()
        {
            var caldaraConfig = ConfigBuilder.GetAppConfiguration().GetJson<CaldaraOptions>("appconfiguration-caldara-options");
            // When this flag is true, nothing is registered and the supported-id check is never
            // reached.
            if (ConfigBuilder.GetAppConfiguration().GetBool("bg-log-enabled"))
            {
                return;
            }
            // A missing or empty list of supported device ids also ends initialization without
            // registering a model.
            if (caldaraConfig.SupportedDeviceIds == null ||
                !caldaraConfig.SupportedDeviceIds.Any())
            {
                return;
            }

            // The model has no address yet. For any type other than AccuChekGuide, this call
            // throws NotImplementedException out of Initialize.
            var model = CreateBgmDeviceModel(null);
            // Registration happens only when AvailableDevices.Contains reports the model absent,
            // so repeated initialization does not register it a second time.
            if (!DeviceManager.AvailableDevices.Contains(model))
            {
                DeviceManager.RegisterModel(model);
            }

            CheckForExistingConnection();

            return;
        }

        private void CheckForExistingConnection()
        {
            /*
             * No-op for bgm as there is no service related to bgm - We want to launch the BluetoothFinder continuously
             * so that when the user pairs the device on another application it can be bonded using caldara calls - So
             * i've just added a hook for this as it may become useful in the future.
             */

            return;
        }

        /// <summary>
        /// bleAddress becomes the model's Identifier. Both callers in this class pass null. The
        /// model points back to this service through DeviceService.
        /// </summary>
        private DeviceModel CreateBgmDeviceModel(string bleAddress)
        {
            var bgmModel = new DeviceModel
            {
                Category = DeviceCategory.BloodGlucoseMeter,
                Description = AppResources.BloodGlucoseMeter,
                DeviceService = this,
                Identifier = bleAddress,
                RequiresBluetooth = true,
                SupportsMultipleConnections = false,
                ActionDisplayName = AppResources.PairDeviceCategory,
                DisconnectText = AppResources.Unpair,
            };


            switch (BgmType)
            {
                case BgmDeviceServiceType.AccuChekAvivaConnect:
                    throw new NotImplementedException("Not yet supported");
                case BgmDeviceServiceType.AccuChekGuide:
                    bgmModel.Manufacturer = AppResources.AccuCheckGuideBrandName;
                    bgmModel.Name = AppResources.AccuChekGuideName;
                    break;
                case BgmDeviceServiceType.AccuChekGuideMe:
                    throw new NotImplementedException("Not yet supported");
                default:
                    throw new NotImplementedException("Not yet supported");
            }

            return bgmModel;
        }



        #region IDeviceService Implementation

        public bool IsConfigured => throw new NotImplementedException();

        /// <summary>
        /// Callers get null here, not an empty list.
        /// </summary>
        public List<DeviceMenuItem> MenuActions
        {
            get
            {
                // none
                return null;
            }
        }

        /// <summary>
        /// Sends the device record before navigating. ConnectBGDeviceViewModel listens for
        /// ThirdPartyDeviceApp messages and stores one as its Device. Its Exit method sends a
        /// ViewModelResultMessage carrying a DeviceServiceResult, the result type this navigation
        /// waits for.
        /// </summary>
        public Task<DeviceServiceResult> Configure()
        {
            var model = CreateBgmDeviceModel(null);
            MessageQueue.Send(ThirdPartyDevicesAndAppsFactory.CreateBGDevice(model.Name, model.Manufacturer));
            return NavigationService.NavigateToForResult<ConnectBGDeviceViewModel, DeviceServiceResult>(model, true);
        }

        /// <summary>
        /// Runs the same connection hook as Initialize and finishes synchronously.
        /// </summary>
        public Task OnAppearing()
        {
            CheckForExistingConnection();
            return Task.CompletedTask;
        }

        public Task<DeviceServiceResult> Remove(string identifier)
        {
            throw new NotImplementedException();
        }
        #endregion

    }
}
