/*
 * Backs the notifications-and-reminders settings screen by loading the user's reminder settings
 * from the reminders manager into a bindable Reminders collection and reloading it after every
 * change. When the page appears, it asks for notification permission on iOS, loads the list and
 * subscribes the reload handler to OnListUpdated; when the page disappears, it unsubscribes that
 * handler. Deleting asks for confirmation through an alert, and toggling passes the tapped item to
 * the manager. Adding a reminder navigates to a separate page that receives the OnListUpdated
 * delegate as its navigation parameter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{

    public class NotificationsRemindersViewModel : BaseSettingsViewModel
    {
        private readonly IRemindersManager _remindersManager;
        private readonly ISystemInfoService _systemInfoService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Every reload overwrites this with whatever the manager returned, null included, while
        /// Reminders changes only when the result is non-null.
        /// </summary>
        private UserReminderSettings _userSettings;
        private string _title;
        private string _notificationsLabelTitle;
        private string _remindersLabelTitle;
        private string _allowNotificationsLabel;
        private string _newReminderLabel;
        private ObservableCollection<Reminder> _reminders;
        private Reminder _selectedReminder;

        public NotificationsRemindersViewModel(IRemindersManager remindersManager, ISystemInfoService systemInfoService, INotificationService notificationService)
        {
            _remindersManager = remindersManager;

            _systemInfoService = systemInfoService;

            _notificationService = notificationService;

            // The commands and the label texts are set only here, once per instance; the labels
            // are read from the resource bundle at construction.
            GoToNewReminder = new ExclusiveRelayCommand(NavigateToNewReminder);
            OnDeleteReminder = new ExclusiveAsyncCommand<Reminder>(DeleteReminder);
            OnReminderEnabledToggle = new ExclusiveRelayCommand<object>(HandleEnabledDisable);
            Title = AppResources.NotificationsRemindersTitle;
            NotificationsLabelTitle = AppResources.NotificationsLabelTitle;
            RemindersLabelTitle = AppResources.RemindersLabelTitle;
            AllowNotificationsLabel = AppResources.AllowNotificationsLabel;
            NewReminderLabel = AppResources.NewReminderPopupTitle;
        }

        public ExclusiveRelayCommand GoToNewReminder { get; private set; }
        public ExclusiveAsyncCommand<Reminder> OnDeleteReminder { get; private set; }
        public ExclusiveRelayCommand<object> OnReminderEnabledToggle { get; private set; }

        public string Title { get { return _title; } set { _title = value; RaisePropertyChanged(nameof(Title)); } }
        public string NotificationsLabelTitle { get { return _notificationsLabelTitle; } set { _notificationsLabelTitle = value; RaisePropertyChanged(nameof(NotificationsLabelTitle)); } }
        public string RemindersLabelTitle { get { return _remindersLabelTitle; } set { _remindersLabelTitle = value; RaisePropertyChanged(nameof(RemindersLabelTitle)); } }
        public string AllowNotificationsLabel { get { return _allowNotificationsLabel; } set { _allowNotificationsLabel = value; RaisePropertyChanged(nameof(AllowNotificationsLabel)); } }
        public ObservableCollection<Reminder> Reminders { get { return _reminders; } set { _reminders = value; RaisePropertyChanged(nameof(Reminders)); } }
        public Reminder SelectedReminder
        {
            get { return _selectedReminder; }
            // Setting a non-null item immediately sets the property back to null through
            // DeselectReminder, so two change notifications are raised (the item, then null) and
            // no selection is kept; the nested call with null stops the recursion.
            set
            {
                _selectedReminder = value;
                RaisePropertyChanged(nameof(SelectedReminder));

                if (SelectedReminder != null)
                {
                    DeselectReminder();
                }

            }
        }
        public string NewReminderLabel { get { return _newReminderLabel; } set { _newReminderLabel = value; RaisePropertyChanged(nameof(NewReminderLabel)); } }

        /// <summary>
        /// This is a public delegate field, not an event, so it can be handed to the navigation
        /// service as a value; it holds the reload handler only between OnPageAppearing and
        /// OnPageDisappearing.
        /// </summary>
        public System.EventHandler OnListUpdated;

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Only iOS requests authorization here; other platforms go straight to loading the
            // settings.
            if (_systemInfoService.IsIOSDevice())
            {
                _notificationService.RequestAuthorization();
            }

            GetUserSettings();

            // Each appearing adds one subscription and each disappearing removes one, so the two
            // must stay balanced; otherwise one invocation would run GetUserSettings once per
            // extra subscription.
            OnListUpdated += NotificationsRemindersViewModel_OnListUpdated;
        }

        public override void OnPageDisappearing()
        {
            OnListUpdated -= NotificationsRemindersViewModel_OnListUpdated;

            base.OnPageDisappearing();
        }

        private void NotificationsRemindersViewModel_OnListUpdated(object sender, System.EventArgs e)
        {
            GetUserSettings();
        }

        /// <summary>
        /// Builds a new Reminders collection from the manager's current settings instead of editing
        /// the old one, so bindings see one Reminders change. A null result leaves the shown list
        /// as it was, and any exception is logged and not rethrown, so callers never see it.
        /// </summary>
        private void GetUserSettings()
        {
            try
            {
                _userSettings = _remindersManager.GetUserReminderSettings();

                if (_userSettings != null)
                {
                    Reminders = new ObservableCollection<Reminder>(_userSettings.Reminders);
                }
            }
            catch (System.Exception ex)
            {
                LogError($"Error getting user settings while reminder config", ex);
            }
        }

        private async Task DeleteReminder(Reminder reminder)
        {
            try
            {
                // Nothing is deleted directly here: deletion and reload run only inside the
                // Confirm button's callback, and the Cancel callback is empty, so choosing Cancel
                // leaves the list untouched.
                var confirmDeleteConfig = new AlertEventArgs
                {
                    AlertType = AlertEventType.Other,
                    Title = AppResources.ConfirmReminderDeleteTitle,
                    Message = AppResources.ConfirmReminderDeleteMessage,
                };
                confirmDeleteConfig.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, AppResources.Ok, async () =>
                {
                    // The await resumes on the calling context, so GetUserSettings assigns the
                    // bound property there.
                    await _remindersManager.DeleteRemindersAsync(new List<Reminder> { reminder });
                    GetUserSettings();
                })
                );
                confirmDeleteConfig.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, AppResources.CancelText, () =>
                {
                })
                );
                await _notificationService.AlertAsync(confirmDeleteConfig, null);
            }
            catch (System.Exception ex)
            {
                errorHandler.LogError(this, $"Failure to delete reminder", ex);
            }
        }

        private void NavigateToNewReminder()
        {
            // The delegate instance passed here is a value. Removing the handler in
            // OnPageDisappearing assigns a new delegate to the field and does not change the one
            // already passed.
            navigationService.NavigateTo<NewRemindersViewModel>(OnListUpdated, true);
        }

        private void DeselectReminder()
        {
            SelectedReminder = null;
        }

        /// <summary>
        /// A parameter that is not a Reminder, including null, reaches ToggleEnablementOfReminder
        /// as null. After the toggle the whole list is reloaded rather than updating one item, and
        /// failures are logged without rethrowing.
        /// </summary>
        public void HandleEnabledDisable(object toggleReminder)
        {
            try
            {
                Reminder reminder = null;
                if (toggleReminder is Reminder)
                {
                    reminder = (Reminder)toggleReminder;
                }

                _remindersManager.ToggleEnablementOfReminder(reminder);
                GetUserSettings();
            }
            catch (System.Exception ex)
            {
                errorHandler.LogError(this, $"Failure to toggle enablement of reminder", ex);
            }
        }
    }
}
