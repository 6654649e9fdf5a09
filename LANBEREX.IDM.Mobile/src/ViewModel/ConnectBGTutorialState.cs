/*
 * Lists the stages of the glucose meter connection screen, from the initial view through
 * Bluetooth, settings, pairing and code entry to a failed or successful end.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public enum ConnectBGTutorialState
    {
        /// <summary>
        /// As the first member, Intial is the value of an unset field.
        /// </summary>
        Intial,
        BluetoothOffView,
        OK,
        Setting,
        Pair,
        Searching,
        EnterPairingCode,
        Failed,
        Success
    }
}
