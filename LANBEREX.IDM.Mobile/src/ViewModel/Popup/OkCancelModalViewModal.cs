/*
 * Generic OK/Cancel modal. The constructor sets translated button labels and three commands.
 * OnNavigationStarted fills the title, messages and cancel label from an OkCancelModalVmParameter.
 * Each command closes the modal through Exit, which sends a ModalResultMessage carrying Positive,
 * Negative or Neutral on the message queue and then pops the modal. Subclasses can supply a
 * default title and messages or override the command handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Messages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Popup
{
    public class OkCancelModalViewModal : BaseBDViewModel
    {
        protected string _title;
        protected string _okLabel;
        protected string _cancelLabel;
        protected ObservableCollection<string> _messages;

        /// <summary>
        /// These plain setters raise no change notification; values applied in OnNavigationStarted
        /// go through Set, which does.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
            }
        }

        public string OkLabel
        {
            get { return _okLabel; }
            set
            {
                _okLabel = value;
            }
        }

        public string CancelLabel
        {
            get { return _cancelLabel; }
            set
            {
                _cancelLabel = value;
            }
        }

        protected bool _isBackButtonEnabled = true;

        /// <summary>
        /// When false, the back button is ignored rather than closing the modal.
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get { return _isBackButtonEnabled; }
            set
            {
                _isBackButtonEnabled = value;
            }
        }

        public ObservableCollection<string> Messages
        {
            get { return _messages; }
            set
            {
                _messages = value;
            }
        }

        public ExclusiveRelayCommand OkCommand { get; protected set; }
        public ExclusiveRelayCommand CancelCommand { get; protected set; }
        public ExclusiveRelayCommand BackButtonCommand { get; protected set; }

        /// <summary>
        /// Both services are resolved from IoCRegistry on each access rather than held in a field.
        /// </summary>
        protected ISystemInfoService SystemInfo => IoCRegistry.Locate<ISystemInfoService>();
        protected ISettingsNavigation SettingsNavigation => IoCRegistry.Locate<ISettingsNavigation>();

        public OkCancelModalViewModal()
        {
            _okLabel = BundleResourceManager.Translate("OkPopupButton");
            _cancelLabel = BundleResourceManager.Translate("CancelLbl");

            OkCommand = new ExclusiveRelayCommand(OnOkCommand);
            CancelCommand = new ExclusiveRelayCommand(OnCancelCommand);
            BackButtonCommand = new ExclusiveRelayCommand(OnBackButtonCommand);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Parameters of any other type leave the modal's current content untouched.
            if (!(parameters is OkCancelModalVmParameter p)) return;

            // A given title wins; otherwise the subclass default is used only if no title has been
            // set yet, so a reused instance keeps its earlier title.
            if (p.Title != null)
            {
                Set(nameof(Title), ref _title, p.Title);
            }
            else if (_title == null)
            {
                Set(nameof(Title), ref _title, GetDefaultTitle());
            }

            // An empty message list counts as none, falling back to the defaults only when no
            // messages exist yet.
            if (p.Messages != null && p.Messages.Any())
            {
                Set(nameof(Messages), ref _messages, new ObservableCollection<string>(p.Messages));
            }
            else if (_messages == null)
            {
                Set(nameof(Messages), ref _messages, GetDefaultMessages());
            }

            // EnableCancel defaults to false, so callers must set it to true to keep the cancel
            // label; otherwise the label is cleared to null.
            if (!p.EnableCancel)
            {
                Set(nameof(CancelLabel), ref _cancelLabel, null);
            }
        }

        /// <summary>
        /// Base returns null, so without a passed title Title stays null.
        /// </summary>
        protected virtual string GetDefaultTitle()
        {
            return null;
        }

        protected virtual ObservableCollection<string> GetDefaultMessages()
        {
            return new ObservableCollection<string>();
        }

        protected virtual void OnCancelCommand()
        {
            Exit(ModalResultMessage.ModalResultStatus.Negative);
        }

        protected virtual void OnBackButtonCommand()
        {
            if (IsBackButtonEnabled)
            {
                Exit(ModalResultMessage.ModalResultStatus.Neutral);
            }
        }

        protected virtual void OnOkCommand()
        {
            Exit(ModalResultMessage.ModalResultStatus.Positive);
        }

        /// <summary>
        /// Sends the outcome on the message queue first, then closes the modal.
        /// </summary>
        protected virtual void Exit(ModalResultMessage.ModalResultStatus result)
        {
            messageQueue.Send(new ModalResultMessage(result));

            navigationService.GoBackModal();
        }

        /// <summary>
        /// Input for OnNavigationStarted; a null Title, or null or empty Messages, means keep what
        /// is already set or use the defaults.
        /// </summary>
        public class OkCancelModalVmParameter
        {
            public string Title { get; set; }
            public List<string> Messages { get; set; }
            public bool EnableCancel { get; set; }
        }       
    }
}
