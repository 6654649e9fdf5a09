/*
 * Exposes a speech-to-text service to the UI. Commands start, stop or cancel recording, or ask for
 * permission, and service callbacks push state back as observable properties: RMS level, running
 * flag, final text and authorization status. The speech service is fetched from the service
 * locator on each command. Connectivity is located once in the constructor, and its
 * ConnectivityChanged event keeps IsOffline current. StartVoice stores the caller's completion
 * delegate, and OnTextToSpeechComplete invokes it after resetting IsRunning and RMS.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;

namespace LANBEREX.IDM.Mobile.ViewModel.Chat
{
    public class MicrophoneViewModel : ObservableObject
    {

        #region Public Properties

        /// <summary>
        /// Only OnPermissions sets this, so it keeps the enum's default value until a permission
        /// callback arrives.
        /// </summary>
        public AuthorizationStatus AuthStatus
        {
            get => _authStatus;
            private set
            {
                _authStatus = value;
                RaisePropertyChanged("AuthStatus");
            }
        }

        public float RMS { get => _rms; private set { _rms = value; RaisePropertyChanged("RMS"); } }
        public bool IsRunning { get => _isRunning; private set { _isRunning = value; RaisePropertyChanged("IsRunning"); } }

        public bool IsOffline { get => _isOffline; private set { _isOffline = value; RaisePropertyChanged("IsOffline"); } }
        public string Result { get => _result; private set { _result = value; RaisePropertyChanged("Result"); } }
        #endregion

        #region Commands

        public ExclusiveRelayCommand RequestPermissionCommand { get; private set; }
        public ExclusiveRelayCommand<VoiceCompleteDelegate> StartVoiceCommand { get; private set; }

        public ExclusiveRelayCommand CancelVoiceCommand { get; private set; }

        public ExclusiveRelayCommand StopVoiceCommand { get; private set; }
        #endregion

        #region Private Properties

        /// <summary>
        /// StartVoice overwrites this on every call, even when permission is missing and recording
        /// never starts. It is null-checked before it is invoked.
        /// </summary>
        protected VoiceCompleteDelegate OnVoiceComplete;
        protected List<OnRMSChanged> onRMSChanged;

        private float _rms;
        private AuthorizationStatus _authStatus;
        public readonly IConnectivity connectivityService;
        private bool _isRunning;
        private bool _isOffline;
        private String _result;

        #endregion

        #region Constructors
        public MicrophoneViewModel()
        {
            RMS = 0;
            IsRunning = false;

            RequestPermissionCommand = new ExclusiveRelayCommand(RequestPermission);
            StartVoiceCommand = new ExclusiveRelayCommand<VoiceCompleteDelegate>(StartVoice);
            CancelVoiceCommand = new ExclusiveRelayCommand(CancelVoice);
            StopVoiceCommand = new ExclusiveRelayCommand(StopVoice);

            /**
             * Setup Connectivity
             */
            this.connectivityService = Utils.MVVMLight.IoCRegistry.Locate<IConnectivity>();
            this.connectivityService.ConnectivityChanged += HandleConnectivityChange;
            // The event reports only later changes, so the starting value is read directly from
            // the service.
            this.IsOffline = !this.connectivityService.IsConnected;
        }

        #endregion

        #region Command Handlers

        protected void RequestPermission()
        {
            var service = ServiceLocator.Current.GetInstance<ISpeechToTextService>();
            var status = service.GetAuthorizationStatus();

            // When already authorized, nothing is requested and OnPermissions is not called, so
            // AuthStatus keeps its previous value.
            if (status != AuthorizationStatus.Authorized) service.RequestPermissions(OnPermissions);
        }

        protected void StartVoice(VoiceCompleteDelegate onComplete)
        {
            OnVoiceComplete = onComplete;
            var service = ServiceLocator.Current.GetInstance<ISpeechToTextService>();
            var status = service.GetAuthorizationStatus();

            // Without authorization, this only asks for permission and returns. Recording does not
            // start, so the command has to be run again after permission is granted.
            if (status != AuthorizationStatus.Authorized)
            {
                service.RequestPermissions(OnPermissions);
                return;
            }

            // The service reports the final text through OnTextToSpeechComplete and level changes
            // through OnRmsChanged.
            service.Start(OnTextToSpeechComplete, OnRmsChanged);
            IsRunning = true;
        }

        private void StopVoice()
        {
            var service = ServiceLocator.Current.GetInstance<ISpeechToTextService>();
            service.Stop();
        }

        private void CancelVoice()
        {
            var service = ServiceLocator.Current.GetInstance<ISpeechToTextService>();
            service.Cancel();
        }

        #endregion

        #region Service Callbacks

        /// <summary>
        /// Clears IsRunning as well, because a permission request from StartVoice ends that attempt
        /// without recording.
        /// </summary>
        protected void OnPermissions(AuthorizationStatus status)
        {
            AuthStatus = status;
            IsRunning = false;
        }

        protected void OnTextToSpeechComplete(String result)
        {
            // Any exception thrown by the caller's delegate or by property-change handlers is
            // logged and uploaded here instead of propagating back into the service's callback.
            try
            {
                IsRunning = false;
                RMS = 0;
                Result = result;
                // The delegate receives the same text that was just stored in Result.
                if (OnVoiceComplete != null) OnVoiceComplete(result);
            }
            catch (Exception e)
            {
                Logging.LogExceptionAndUploadToRaygun("Error parsing BG speech to text", e);
            }
        }

        private void HandleConnectivityChange(object sender, ConnectivityChangedEventArgs e)
        {
            IsOffline = !e.IsConnected;
        }

        protected void OnRmsChanged(float rms)
        {
            RMS = rms;
        }

        #endregion
    }
}
