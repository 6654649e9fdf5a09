/*
 * Watches annunciation indications for the TBROver and TBRCanceled types and re-raises them as
 * TBRChangeEvent with a Complete or Canceled type. RegisterMonitor subscribes and enables
 * indications only while the base reports the controller paired and connected. DeregisterMonitor
 * removes the handler but does not turn indications off. IsMonitorActive gates the handler as
 * well, so events are dropped once the monitor is marked inactive.
 */
using System;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class TBRChangeMonitor : IDDController, ITBRChangeMonitor
    {
        /// <summary>
        /// Changes only on the success paths of RegisterMonitor and DeregisterMonitor. A call made
        /// while disconnected leaves it as it was.
        /// </summary>
        public bool IsMonitorActive { get; protected set; }
        public event EventHandler<IDDEventArgsBase> TBRChangeEvent;

        public TBRChangeMonitor(IBleUserPreferences userPref,
            IIDDControllerDocumentFactory controllerDocumentFactory,
            IIDDDeviceFactory deviceFactory,
            IIDDService iddDataService,
            IIDDControllerAction action,
            IActivityLogService activityLogService) : base(controllerDocumentFactory, deviceFactory,
            iddDataService, action,
            activityLogService)
        {
        }

        public IDDControllerStatus RegisterMonitor()
        {
            BleLogger.Debug("TBRChangeMonitor RegisterMonitor");

            // When the controller is not paired and connected, nothing is subscribed and
            // Disconnected is returned.
            if (this.IsControllerPairedConnected)
            {
                _iddDeviceFactory.CreateAnnuciationStatus().AnnunciationEvent += OnAnnunciationEvent;
                _iddDeviceFactory.CreateAnnuciationStatus().RegisterForIndications();
                IsMonitorActive = true;
                return IDDControllerStatus.Success;
            }

            return IDDControllerStatus.Disconnected;
        }

        public IDDControllerStatus DeregisterMonitor()
        {
            BleLogger.Debug("DeegisterMonitor");

            // Deregistering also requires a paired, connected controller. Otherwise the handler
            // stays attached, IsMonitorActive stays true, and Disconnected is returned.
            if (this.IsControllerPairedConnected)
            {
                _iddDeviceFactory.CreateAnnuciationStatus().AnnunciationEvent -= OnAnnunciationEvent;
                IsMonitorActive = false;
                return IDDControllerStatus.Success;
            }

            return IDDControllerStatus.Disconnected;
        }

        private void OnAnnunciationEvent(object sender, IDDAnnunciationEventArgs eventArgs)
        {
            BleLogger.Debug($"OnAnnunciationEvent: {(IDDAnnunciationType) eventArgs.Type}");
            if (IsMonitorActive)
            {
                var type = (IDDAnnunciationType) eventArgs.Type;
                // Only the two TBR end types are acted on; every other annunciation type passes
                // through without an event.
                switch (type)
                {
                    case IDDAnnunciationType.TBROver:
                        OnTBRCompleted();
                        break;
                    case IDDAnnunciationType.TBRCanceled:
                        OnTBRCanceled();
                        break;
                }
            }
        }

        private void OnTBRCompleted()
        {
            BleLogger.Debug("OnTBRCompleted");
            // The action's state is OnGoing even on completion, because the monitor itself keeps
            // running. The outcome is carried by Type.
            TBRChangeEvent?.Invoke(this,
                new IDDTBRMonitorEventArgs
                {
                    Action = new IDDControllerAction
                    {
                        Command = IDDCommand.MonitorTBRChanges,
                        State = IDDCommandState.OnGoing
                    },
                    Type = TBRMonitorEventType.Complete
                });
        }

        private void OnTBRCanceled()
        {
            BleLogger.Debug("OnTBRCanceled");

            // Same shape as the completion event, with Type set to Canceled to tell the two apart.
            TBRChangeEvent?.Invoke(this,
                new IDDTBRMonitorEventArgs
                {
                    Action = new IDDControllerAction
                    {
                        Command = IDDCommand.MonitorTBRChanges,
                        State = IDDCommandState.OnGoing
                    },
                    Type = TBRMonitorEventType.Canceled
                });
        }
    }
}
