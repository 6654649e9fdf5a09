/*
 * Base alert modal with up to three labelled buttons plus a back action. On navigation it copies
 * title and button texts from a parameter object through overridable hooks, and a button whose
 * text ends up null or empty is disabled. Each button command records the pressed button's text
 * and calls Exit with a status, and Exit sends a ModalResultMessage on the message queue and then
 * pops the modal. The derived message alert adds a body text and puts the clicked button text into
 * the result message, so the listener can tell which button closed it.
 */
using System.Diagnostics.CodeAnalysis;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel.Popup
{
    public class BaseBDAlertModalViewModel : BaseBDViewModel
    {

        /// <summary>
        /// These backing fields are protected so that subclasses and OnNavigationStarted can assign
        /// them without running the property setters and their enable-flag side effects.
        /// </summary>
        protected string _title, _confirmButtonText, _cancelButtonText, _defaultButtonText, _clickedButtonText;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string ConfirmButtonText
        {
            get
            {
                return _confirmButtonText;
            }
            set
            {
                _confirmButtonText = value;
                // The enable flag follows the text: assigning "" or null disables the confirm
                // button, and assigning "OK" enables it.
                IsConfirmButtonEnabled = !string.IsNullOrEmpty(_confirmButtonText);
            }
        }

        public string CancelButtonText
        {
            get
            {
                return _cancelButtonText;
            }
            set
            {
                _cancelButtonText = value;
                IsCancelButtonEnabled = !string.IsNullOrEmpty(_cancelButtonText);
            }
        }

        public string DefaultButtonText
        {
            get
            {
                return _defaultButtonText;
            }
            set
            {
                _defaultButtonText = value;
                IsDefaultButtonEnabled = !string.IsNullOrEmpty(_defaultButtonText);
            }
        }

        /// <summary>
        /// Holds the text of the last button pressed; the command handlers set it before calling
        /// Exit.
        /// </summary>
        public string ClickedButtonText
        {
            get
            {
                return _clickedButtonText;
            }
            set
            {
                _clickedButtonText = value;
            }
        }

        /// <summary>
        /// Every button starts enabled until a text is assigned through a setter or
        /// OnNavigationStarted.
        /// </summary>
        protected bool _isConfirmButtonEnabled =true;
        public bool IsConfirmButtonEnabled
        {
            get
            {
                return _isConfirmButtonEnabled;
            }
            set
            {
                _isConfirmButtonEnabled = value;
            }
        }

        protected bool _isCancelButtonEnabled = true;
        public bool IsCancelButtonEnabled
        {
            get
            {
                return _isCancelButtonEnabled;
            }
            set
            {
                _isCancelButtonEnabled = value;
            }
        }

        protected bool _isDefaultButtonEnabled = true;
        public bool IsDefaultButtonEnabled
        {
            get
            {
                return _isDefaultButtonEnabled;
            }
            set
            {
                _isDefaultButtonEnabled = value;
            }
        }

        /// <summary>
        /// Defaults to true; when it is false, OnBackButtonCommand returns without closing the
        /// modal.
        /// </summary>
        protected bool _isBackButtonEnabled = true;
        public bool IsBackButtonEnabled
        {
            get
            {
                return _isBackButtonEnabled;
            }
            set
            {
                _isBackButtonEnabled = value;
            }
        }

        /// <summary>
        /// The commands are created once in the constructor, and each wraps a virtual handler, so
        /// subclasses change behaviour by overriding the handler rather than replacing the command.
        /// </summary>
        public ExclusiveRelayCommand ConfirmButtonCommand { get; protected set; }
        public ExclusiveRelayCommand CancelButtonCommand { get; protected set; }
        public ExclusiveRelayCommand DefaultButtonCommand { get; protected set; }
        public ExclusiveRelayCommand BackButtonCommand { get; protected set; }

        /// <summary>
        /// Both services are looked up in the registry on every access, with no caching.
        /// </summary>
        protected ISystemInfoService SystemInfo => IoCRegistry.Locate<ISystemInfoService>();
        protected ISettingsNavigation SettingsNavigation => IoCRegistry.Locate<ISettingsNavigation>();
        public BaseBDAlertModalViewModel()
        {
            ConfirmButtonCommand = new ExclusiveRelayCommand(OnConfirmCommand);
            DefaultButtonCommand = new ExclusiveRelayCommand(OnDefaultCommand);
            CancelButtonCommand = new ExclusiveRelayCommand(OnCancelCommand);
            BackButtonCommand = new ExclusiveRelayCommand(OnBackButtonCommand);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Parameters of any other type, or null, leave the title, texts and flags exactly as
            // this instance last held them.
            if (!(parameters is BaseBDAlertModalVMParameter alertParameter)) return;
            // Values are assigned through Set into the backing fields, so the property setters
            // never run, and the enable flags are updated explicitly below. No change
            // notification is raised, so the bindings pick up these values when the page first
            // reads them.
            Set(nameof(Title), ref _title, SetTitle(alertParameter.Title), false);
            Set(nameof(ConfirmButtonText), ref _confirmButtonText, SetConfirmButtonText(alertParameter.ConfirmButtonText), false);
            Set(nameof(CancelButtonText), ref _cancelButtonText, SetCancelButtonText(alertParameter.CancelButtonText), false);
            Set(nameof(DefaultButtonText), ref _defaultButtonText, SetDefaultButtonText(alertParameter.DefaultButtonText), false);
            // Example: a parameter whose CancelButtonText is null becomes "" through
            // SetCancelButtonText, so IsCancelButtonEnabled is set to false and only the other
            // buttons stay active.
            IsConfirmButtonEnabled = !string.IsNullOrEmpty(_confirmButtonText);
            IsCancelButtonEnabled = !string.IsNullOrEmpty(_cancelButtonText);
            IsDefaultButtonEnabled = !string.IsNullOrEmpty(_defaultButtonText);
        }

        /// <summary>
        /// These hooks are the extension points for parameter values; the defaults turn null into
        /// an empty string, so the enable checks see "" and the bindings never receive null.
        /// </summary>
        protected virtual string SetTitle(string title)
        {
            return title ?? string.Empty;
        }

        protected virtual string SetConfirmButtonText(string text)
        {
            return text ?? string.Empty;
        }

        protected virtual string SetCancelButtonText(string text)
        {
            return text ?? string.Empty;
        }

        protected virtual string SetDefaultButtonText(string text)
        {
            return text ?? string.Empty;
        }

        /// <summary>
        /// Status mapping: confirm gives Positive, cancel gives Negative, and the default button
        /// gives Neutral.
        /// </summary>
        protected virtual void OnConfirmCommand()
        {
            ClickedButtonText = ConfirmButtonText;
            Exit(ModalResultMessage.ModalResultStatus.Positive);
        }

        protected virtual void OnCancelCommand()
        {
            ClickedButtonText = CancelButtonText;
            Exit(ModalResultMessage.ModalResultStatus.Negative);
        }

        protected virtual void OnDefaultCommand()
        {
            ClickedButtonText = DefaultButtonText;
            Exit(ModalResultMessage.ModalResultStatus.Neutral);
        }

        /// <summary>
        /// Back reports Neutral, the same status as the default button, but leaves
        /// ClickedButtonText unchanged, so it still holds an earlier press or null.
        /// </summary>
        protected virtual void OnBackButtonCommand()
        {
            if (!IsBackButtonEnabled) return;
            Exit(ModalResultMessage.ModalResultStatus.Neutral);
        }

        /// <summary>
        /// The base version sends only the status; the derived message alert overrides it to attach
        /// the clicked button text.
        /// </summary>
        protected virtual void Exit(ModalResultMessage.ModalResultStatus result)
        {
            messageQueue.Send(new ModalResultMessage(result));
            navigationService.GoBackModal();
        }

        /// <summary>
        /// Any member left null becomes an empty string through the Set hooks, which disables the
        /// matching button.
        /// </summary>
        public class BaseBDAlertModalVMParameter
        {
            public string Title { get; set; }
            public string ConfirmButtonText { get; set; }
            public string DefaultButtonText { get; set; }
            public string CancelButtonText { get; set; }
        }

    }


    /// <summary>
    /// Its parameter type derives from the base parameter, so base.OnNavigationStarted applies the
    /// title and button texts from the same object before the body is read.
    /// </summary>
    public class BDMessageAlertModalViewModel : BaseBDAlertModalViewModel
    {
    
        protected string _body;

        public string Body {
            get {
                return _body;
            }
            set {
                // Unlike the base text properties, Body is assigned through Set, so later
                // assignments go through the view model's Set path.
                Set(() => Body, ref _body, value);
            }
        }

        public BDMessageAlertModalViewModel()
        {
        }

   
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // When the parameter is only the base type, the buttons are configured but Body keeps
            // its previous value.
            if (!(parameters is BDMessageAlertVMParameter alertParameter)) return;
            Set(nameof(Body), ref _body, SetBody(alertParameter.Body), false);
        }

        protected virtual string SetBody(string body)
        {
            return body ?? string.Empty;
        }

        /// <summary>
        /// ClickedButtonText is sent along with the status; after a back press it still holds
        /// whatever an earlier button press recorded.
        /// </summary>
        protected override void Exit(ModalResultMessage.ModalResultStatus result)
        {
            ModalResultMessage message = new ModalResultMessage(result, ClickedButtonText);
            messageQueue.Send(message);
            navigationService.GoBackModal();
        }

        public class BDMessageAlertVMParameter : BaseBDAlertModalVMParameter
        {
            public string Body { get; set; }
        }
    }

}
