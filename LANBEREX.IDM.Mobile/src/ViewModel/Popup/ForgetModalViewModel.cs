/*
 * Builds the modal that explains how to unpair a Bluetooth device. It uses a fixed title and two
 * messages, and its step list depends on the platform: iOS gets three steps, while other platforms
 * get one step and an OK label taken from the settings text. On OK, Android devices are also sent
 * to the system Bluetooth settings.
 */
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace LANBEREX.IDM.Mobile.ViewModel.Popup
{
    public class ForgetModalViewModel : OkCancelModalViewModal
    {
        /// <summary>
        /// Filled only in the constructor. It is a plain List, so items added afterwards raise no
        /// collection notifications.
        /// </summary>
        public List<string> Instructions { get; }

        public ForgetModalViewModel() : base()
        {
            _title = AppResources.BluetoothUnpairTitleGeneric;
            _messages = new System.Collections.ObjectModel.ObservableCollection<string>()
            {
                AppResources.BluetoothUnpairMessage1,
                AppResources.BluetoothUnpairMessage2,
            };
            // The platform is checked once, in the constructor, so the step list and OK label are
            // fixed for the life of the instance.
            if(SystemInfo.IsIOSDevice()){
                Instructions = new List<string>
                    {
                        AppResources.BluetoothUnpairiOSStep1,
                        AppResources.BluetoothUnpairiOSStep2,
                        AppResources.BluetoothUnpairiOSStep3,
                    };
            }
            else
            {
                Instructions = new List<string>
                    {
                        AppResources.BluetoothUnpairDroidStep1
                    };
                // The OK label is replaced only off iOS, where the OK button also leads to the
                // Bluetooth settings.
                _okLabel = AppResources.SettingsBtn;
            }
        }

        protected override void OnOkCommand()
        {
            base.OnOkCommand();
            // The settings navigation happens after the inherited OK handling and only on Android.
            if (SystemInfo.IsAndroidDevice())
            {
                SettingsNavigation.NavigateToSettings(SettingsNavigationDestination.Bluetooth);
            }
        }
    }
}
