/*
 * Drives a step-by-step form for creating one reminder: the user picks a reminder type, a day
 * type, weekdays and one or more times, and the model turns those picks into a Reminder saved
 * through IRemindersManager. Phase records the current step, and UpdateSelectionPhase moves it
 * forward at most one step per call based on what is already selected, then raises change notices
 * for the computed enable flags. The CanSelect flags work like an accordion: each SetCanSelect
 * method flips its own flag and clears the other three. OnPageAppearing resets all state and
 * rebuilds the option lists, so the form starts empty on each appearance.
 */
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class NewRemindersViewModel : BaseSettingsViewModel
    {
        /// <summary>
        /// Supplies new reminder ids and stores the created reminder; it is set once in the
        /// constructor.
        /// </summary>
        private readonly IRemindersManager _remindersManager;

        private string _title;
        private string _typeLabelTitle;
        private ObservableCollection<ReminderTypeOption> _reminderSelectionOptions;
        private ObservableCollection<DayTypeOption> _dayTypeOptions;
        private ObservableCollection<DayOfTheWeekOption> _daysOfTheWeekOptions;
        private ObservableCollection<TimeSpan> _selectedTimes;
        private ReminderTypeOption _selectedReminderType;
        private string _timeLabelTitle;
        private string _createReminderLabel;
        private string _dayTypeLabelTitle;
        private string _dayLabelTitle;
        /// <summary>
        /// Tracks which form section is expanded. After any SetCanSelect call or ResetView, at most
        /// one of the four CanSelect flags is true.
        /// </summary>
        private bool _canSelectType;

        private bool _canSelectDay;
        private bool _canSelectDays;
        private bool _canSelectTimes;
        private bool _isFormComplete;
        /// <summary>
        /// _canViewDays and _canViewDayType swap when a day type is picked. ResetView shows the
        /// day-type list and hides the weekday list, and AddRemoveDayOption does the reverse.
        /// </summary>
        private bool _canViewDays;
        private bool _canViewDayType;

        /// <summary>
        /// Holds the current wizard step. In this class it is assigned only by
        /// UpdateSelectionPhase, the Daily branch of AddRemoveDayOption, ResetView and
        /// OnPageDisappearing.
        /// </summary>
        private NewReminderScreenEntryPhase _phase;
        private bool _isSelectingTime;
        /// <summary>
        /// True from ResetView until the first reminder type is picked. It lets
        /// SetSelectedReminderType open the day-type section automatically only once per reset.
        /// </summary>
        private bool _firstTypeSelection;
        /// <summary>
        /// Start value for the time picker, set to the current hour and minute each time the picker
        /// opens.
        /// </summary>
        private TimeSpan _defaultTime;

        /// <summary>
        /// Callback raised after a reminder is saved. It is assigned only in OnNavigationStarted,
        /// when the navigation parameter is an EventHandler; otherwise it stays null, the Invoke in
        /// CreateNewReminderAsync throws, and that method's catch logs the exception.
        /// </summary>
        public EventHandler OnReminderCreatedHandler;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string TimeLabelTitle
        {
            get => _timeLabelTitle;
            set
            {
                _timeLabelTitle = value;
                RaisePropertyChanged(nameof(TimeLabelTitle));
            }
        }

        public string TypeLabelTitle
        {
            get => _typeLabelTitle;
            set
            {
                _typeLabelTitle = value;
                RaisePropertyChanged(nameof(TypeLabelTitle));
            }
        }

        public string DayTypeLabelTitle
        {
            get => _dayTypeLabelTitle;
            set
            {
                _dayTypeLabelTitle = value;
                RaisePropertyChanged(nameof(DayTypeLabelTitle));
            }
        }

        public string DayLabelTitle
        {
            get => _dayLabelTitle;
            set
            {
                _dayLabelTitle = value;
                RaisePropertyChanged(nameof(DayLabelTitle));
            }
        }

        public string CreateReminderLabel
        {
            get => _createReminderLabel;
            set
            {
                _createReminderLabel = value;
                RaisePropertyChanged(nameof(CreateReminderLabel));
            }
        }

        /// <summary>
        /// True while the time picker should be shown. ShowTimePicker sets it, and SetSelectedTime
        /// and ResetView clear it.
        /// </summary>
        public bool IsSelectingTime
        {
            get => _isSelectingTime;
            set
            {
                _isSelectingTime = value;
                RaisePropertyChanged(nameof(IsSelectingTime));
            }
        }

        public ObservableCollection<ReminderTypeOption> ReminderSelectionOptions
        {
            get => _reminderSelectionOptions;
            set
            {
                _reminderSelectionOptions = value;
                RaisePropertyChanged(nameof(ReminderSelectionOptions));
            }
        }

        public bool CanViewDays
        {
            get => _canViewDays;
            set
            {
                _canViewDays = value;
                RaisePropertyChanged(nameof(CanViewDays));
            }
        }

        public bool CanViewDayType
        {
            get => _canViewDayType;
            set
            {
                _canViewDayType = value;
                RaisePropertyChanged(nameof(CanViewDayType));
            }
        }

        public bool CanSelectType
        {
            get => _canSelectType;
            set
            {
                _canSelectType = value;
                RaisePropertyChanged(nameof(CanSelectType));
            }
        }

        public ObservableCollection<DayTypeOption> DayTypeOptions
        {
            get => _dayTypeOptions;
            set
            {
                _dayTypeOptions = value;
                RaisePropertyChanged(nameof(DayTypeOptions));
            }
        }

        public ObservableCollection<DayOfTheWeekOption> DaysOfTheWeekOptions
        {
            get => _daysOfTheWeekOptions;
            set
            {
                _daysOfTheWeekOptions = value;
                RaisePropertyChanged(nameof(DaysOfTheWeekOptions));
            }
        }

        public ReminderTypeOption SelectedReminderType
        {
            get => _selectedReminderType;
            set
            {
                _selectedReminderType = value;
                RaisePropertyChanged(nameof(SelectedReminderType));
            }
        }

        /// <summary>
        /// Null until the first time is added. SetSelectedTime creates it lazily and ResetView sets
        /// it back to null, so readers check for null first. Duplicate times are not filtered.
        /// </summary>
        public ObservableCollection<TimeSpan> SelectedTimes
        {
            get => _selectedTimes;
            set
            {
                _selectedTimes = value;
                RaisePropertyChanged(nameof(SelectedTimes));
            }
        }

        public bool CanSelectDay
        {
            get => _canSelectDay;
            set
            {
                _canSelectDay = value;
                RaisePropertyChanged(nameof(CanSelectDay));
            }
        }
        public bool CanSelectDays
        {
            get => _canSelectDays;
            set
            {
                _canSelectDays = value;
                RaisePropertyChanged(nameof(CanSelectDays));
            }
        }
        public bool CanSelectTimes
        {
            get => _canSelectTimes;
            set
            {
                _canSelectTimes = value;
                RaisePropertyChanged(nameof(CanSelectTimes));
            }
        }
        public NewReminderScreenEntryPhase Phase
        {
            get => _phase;
            set
            {
                _phase = value;
                RaisePropertyChanged(nameof(Phase));
            }
        }

        #region Computed

        /// <summary>
        /// Joins the labels of the checked day types, or returns an empty string when the list is
        /// null or empty, as it is right after ResetView. UpdateSelectionPhase compares it with
        /// string.Empty to tell whether a day type was picked. It has no backing field, so code
        /// that changes the options raises its change notice by hand.
        /// </summary>
        public string SelectedDayType => DayTypeOptions == null || DayTypeOptions?.Count == 0 
            ? string.Empty
            : DayTypeOptions?.Where(x => x.IsSelected)
                .Select(y => y.TypeString).ToList()
                    .DelimitList();

        /// <summary>
        /// Works the same way as SelectedDayType, but for weekdays. CheckFormValidity,
        /// IsAddTimeEnabled and UpdateSelectionPhase each compare it with string.Empty to test
        /// whether at least one day is chosen.
        /// </summary>
        public string SelectedDays => DaysOfTheWeekOptions == null || DaysOfTheWeekOptions?.Count == 0
            ? string.Empty
            : DaysOfTheWeekOptions?.Where(x => x.IsSelected)
                .Select(y => y.DayString).ToList()
                .DelimitList();

        /// <summary>
        /// The day-type buttons stay disabled until picking a reminder type has moved the form past
        /// the first step.
        /// </summary>
        public bool IsDayTypeButtonsEnabled =>
                    Phase != NewReminderScreenEntryPhase.ReminderTypeSelection;

        /// <summary>
        /// The weekday buttons are disabled only while the form waits for a day type; in every
        /// other phase, including the first, they are enabled.
        /// </summary>
        public bool IsDayButtonsEnabled => Phase != NewReminderScreenEntryPhase.DayTypeSelection;

        /// <summary>
        /// Adding a time is allowed in the last step, or one step earlier once a weekday is
        /// checked. For example, in DayOfTheWeekSelection with no weekday checked, this is false.
        /// </summary>
        public bool IsAddTimeEnabled =>
                    Phase == NewReminderScreenEntryPhase.TimeOfDateSelection ||
                    (Phase == NewReminderScreenEntryPhase.DayOfTheWeekSelection && SelectedDays != string.Empty);

        #endregion

        /// <summary>
        /// Written only by CheckFormValidity and ResetView.
        /// </summary>
        public bool IsFormComplete
        {
            get => _isFormComplete;
            set
            {
                _isFormComplete = value;
                RaisePropertyChanged(nameof(IsFormComplete));
            }
        }

        public TimeSpan DefaultTime
        {
            get => _defaultTime;
            set
            {
                _defaultTime = value;
                RaisePropertyChanged(nameof(DefaultTime));
            }
        }

        /// <summary>
        /// These commands are exposed for binding. OnTypeSelected, OnDayTypeSelected,
        /// OnDaysSelected and OnTimeSelected toggle which section is expanded, and the generic
        /// commands carry the tapped option or time.
        /// </summary>
        public ExclusiveRelayCommand OnTypeSelected { get; private set; }
        public ExclusiveRelayCommand OnDayTypeSelected { get; private set; }
        public ExclusiveRelayCommand OnDaysSelected { get; private set; }
        public ExclusiveRelayCommand OnTimeSelected { get; private set; }
        public ExclusiveRelayCommand<DayTypeOption> OnDayTypeRangeSelected { get; private set; }
        public ExclusiveRelayCommand<DayOfTheWeekOption> OnWeekdaySelected { get; private set; }
        public ExclusiveRelayCommand<ReminderTypeOption> OnReminderTypeSelected { get; private set; }
        public ExclusiveRelayCommand OnCreateNewReminder { get; private set; }
        public ExclusiveRelayCommand OnSelectNewTime { get; private set; }
        public ExclusiveRelayCommand<TimeSpan> OnRemoveTime { get; private set; }

        /// <summary>
        /// Wires each command to its handler and loads the fixed label texts. The option lists stay
        /// null until OnPageAppearing builds them.
        /// </summary>
        public NewRemindersViewModel(IRemindersManager remindersManager)
        {
            _remindersManager = remindersManager;

            OnTypeSelected = new ExclusiveRelayCommand(() => SetCanSelectType());
            OnDayTypeSelected = new ExclusiveRelayCommand(() => SetCanSelectDayType());
            OnDaysSelected = new ExclusiveRelayCommand(() => SetCanSelectDays());
            OnTimeSelected = new ExclusiveRelayCommand(() => SetCanSelectTimes());
            OnDayTypeRangeSelected =
                new ExclusiveRelayCommand<DayTypeOption>((dayTypeOption) => AddRemoveDayOption(dayTypeOption));
            OnWeekdaySelected = new ExclusiveRelayCommand<DayOfTheWeekOption>((weekdayOption) => AddRemoveWeekdayOption(weekdayOption));
            OnReminderTypeSelected = new ExclusiveRelayCommand<ReminderTypeOption>((reminderTypeOption) => SetSelectedReminderType(reminderTypeOption));
            OnSelectNewTime = new ExclusiveRelayCommand(() => ShowTimePicker());
            OnRemoveTime = new ExclusiveRelayCommand<TimeSpan>((timeOfDay) => RemoveTime(timeOfDay));
            // The async lambda awaits CreateNewReminderAsync, whose own catch logs any failure.
            OnCreateNewReminder = new ExclusiveRelayCommand(async () => await CreateNewReminderAsync());

            Title = AppResources.NewReminderPopupTitle;
            TypeLabelTitle = AppResources.TypeLabelTitle;
            TimeLabelTitle = AppResources.TimeLabelTitle;
            CreateReminderLabel = AppResources.CreateReminderLabel;
            DayLabelTitle = AppResources.DayLabelTitle;
            DayTypeLabelTitle = AppResources.DayTypeLabelTitle;
        }

        /// <summary>
        /// Toggles a day type and opens the step that follows it. The stored option with the same
        /// Type gets the opposite of the passed option's IsSelected, and the list is replaced.
        /// Picking one day type does not clear the other, so Daily and Custom can both be checked
        /// at once.
        /// </summary>
        private void AddRemoveDayOption(DayTypeOption dayOption)
        {
            try
            {
                if (dayOption != null)
                {
                    var options = DayTypeOptions.ToList();
                    // If the Type is not in the list, existingOption is null, the next line
                    // throws, and the catch logs the exception.
                    var existingOption = options.FirstOrDefault(x => x.Type == dayOption.Type);
                    existingOption.IsSelected = !dayOption.IsSelected;

                    // The flag was changed on an item in place, so assigning a new collection is
                    // what raises a DayTypeOptions change for the whole list.
                    DayTypeOptions = new ObservableCollection<DayTypeOption>(options);

                    RaisePropertyChanged(nameof(SelectedDayType));

                    switch (dayOption.Type)
                    {
                        // Daily copies the passed option's IsSelected to all seven weekdays, jumps
                        // straight to the weekday phase and opens the times section.
                        // SetCanSelectTimes also opens the picker when no time exists yet. The
                        // UpdateSelectionPhase call below then moves on to TimeOfDateSelection if
                        // any weekday is checked.
                        case DayTypes.Daily:
                            var weekOptions = DaysOfTheWeekOptions.ToList();
                            weekOptions.ForEach(x => x.IsSelected = dayOption.IsSelected);

                            DaysOfTheWeekOptions = new ObservableCollection<DayOfTheWeekOption>(weekOptions);

                            RaisePropertyChanged(nameof(SelectedDays));

                            Phase = NewReminderScreenEntryPhase.DayOfTheWeekSelection;

                            SetCanSelectTimes();
                            break;
                        // Custom only opens the weekday section, so the user checks the days by
                        // hand.
                        case DayTypes.Custom:
                            SetCanSelectDays();
                            break;
                    }
                    CanViewDays = true;
                    RaisePropertyChanged(nameof(CanViewDays));

                    CanViewDayType = false;
                    RaisePropertyChanged(nameof(CanViewDayType));

                    // With Custom picked in DayTypeSelection, this moves the form to
                    // DayOfTheWeekSelection once SelectedDayType is non-empty. CheckFormValidity
                    // then recomputes IsFormComplete from the current selections.
                    UpdateSelectionPhase();
                    CheckFormValidity();
                }
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, $"Failure to remove to add object {dayOption}", ex);
            }
        }

        /// <summary>
        /// Toggles the weekday matched by DayValue and replaces the list so bindings reload it. It
        /// then lets UpdateSelectionPhase advance: in DayOfTheWeekSelection, a non-empty
        /// SelectedDays moves the form to TimeOfDateSelection. IsFormComplete is recomputed here
        /// only if the phase was already TimeOfDateSelection on entry.
        /// </summary>
        private void AddRemoveWeekdayOption(DayOfTheWeekOption weekdayOption)
        {
            try
            {
                if (weekdayOption != null)
                {
                    var options = DaysOfTheWeekOptions.ToList();
                    var existingOption = options.FirstOrDefault(x => x.DayValue == weekdayOption.DayValue);
                    existingOption.IsSelected = !weekdayOption.IsSelected;

                    DaysOfTheWeekOptions = new ObservableCollection<DayOfTheWeekOption>(options);

                    RaisePropertyChanged(nameof(SelectedDays));

                    UpdateSelectionPhase();
                }
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, $"Failure to remove to add object {weekdayOption}", ex);
            }
        }

        /// <summary>
        /// Toggles the times section and collapses the other three. When no time has been chosen
        /// yet, it also opens the picker, so the first visit goes straight to picking a time.
        /// </summary>
        private void SetCanSelectTimes()
        {
            CanSelectTimes = !CanSelectTimes;
            CanSelectDays = false;
            CanSelectType = false;
            CanSelectDay = false;

            if (SelectedTimes == null || SelectedTimes.Count == 0)
            {
                ShowTimePicker();
            }
        }

        /// <summary>
        /// Flips the named section's flag and clears the other three, so tapping a section that is
        /// already open closes it.
        /// </summary>
        private void SetCanSelectType()
        {
            CanSelectType = !CanSelectType;
            CanSelectDay = false;
            CanSelectTimes = false;
            CanSelectDays = false;
        }

        /// <summary>
        /// SetSelectedReminderType also calls this once, to open the day-type section after the
        /// first type is picked.
        /// </summary>
        private void SetCanSelectDayType()
        {
            CanSelectDay = !CanSelectDay;
            CanSelectDays = false;
            CanSelectType = false;
            CanSelectTimes = false;
        }

        private void SetCanSelectDays()
        {
            CanSelectDays = !CanSelectDays;
            CanSelectDay = false;
            CanSelectType = false;
            CanSelectTimes = false;
        }

        /// <summary>
        /// ObservableCollection.Remove drops only the first equal TimeSpan, so one of two duplicate
        /// times stays. In the last step, UpdateSelectionPhase re-checks validity, so removing the
        /// only time clears IsFormComplete. A null SelectedTimes throws, and the exception is
        /// logged.
        /// </summary>
        private void RemoveTime(TimeSpan time)
        {
            try
            {
                SelectedTimes.Remove(time);

                RaisePropertyChanged(nameof(SelectedTimes));

                UpdateSelectionPhase();
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to remove reminder", ex);
            }
        }
        /// <summary>
        /// Seeds the picker with the current local time cut to the minute, so 14:37:52 gives
        /// 14:37:00, then sets IsSelectingTime for the view.
        /// </summary>
        private void ShowTimePicker()
        {
            DefaultTime = new TimeSpan(DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, 0);

            IsSelectingTime = true;
        }

        /// <summary>
        /// Builds one Reminder from the current picks, saves it, raises the callback and navigates
        /// back, in that order, so the callback runs only after the save has completed. Any
        /// failure, such as a null SelectedTimes or SelectedReminderType, is logged and the page
        /// stays open.
        /// </summary>
        private async Task CreateNewReminderAsync()
        {
            try
            {
                // Object initializers run in written order, so the selections are read before the
                // id request is awaited. The reminder starts enabled, with an empty
                // NotificationIds list.
                var content = new Reminder()
                {
                    TimesOfDay = SelectedTimes.ToList(),
                    DayOfWeek = DaysOfTheWeekOptions.Where(x => x.IsSelected == true).Select(y => y.DayValue),
                    DayOfWeekStrings = DaysOfTheWeekOptions.Where(x => x.IsSelected == true).Select(opt => opt.DayString),
                    IsEnabled = true,
                    ReminderType = SelectedReminderType.Type,
                    ReminderTypeString = SelectedReminderType.TypeString,
                    Id = await _remindersManager.IncrementAndGetReminderIdAsync(),
                    NotificationIds = new System.Collections.Generic.List<int>()
                };

                // The manager takes a list, so the single reminder is wrapped in a one-item list.
                await _remindersManager.CreateRemindersAsync(new System.Collections.Generic.List<Reminder> { content });

                OnReminderCreatedHandler.Invoke(this, new EventArgs());

                GoBackCommand.Execute(null);
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to create new notifications", ex);
            }
        }

        /// <summary>
        /// Starts every visit from a clean form. ResetView clears the selections and nulls the
        /// option lists, and the lists are then rebuilt with nothing checked.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            ResetView();

            // After the reset both option lists are null, so both computed strings are now empty.
            // Raising them updates any view still showing the previous visit's picks.
            RaisePropertyChanged(nameof(SelectedDayType));
            RaisePropertyChanged(nameof(SelectedDays));

            // The reminder types offered depend on feature flags from the base class.
            // IsLastElement goes on the blood sugar option when program reminders are off, and on
            // the program reminder option otherwise.
            ReminderSelectionOptions = new ObservableCollection<ReminderTypeOption>();

            if (IsInsulinLogEnabled)
            {
                ReminderSelectionOptions.Add(new ReminderTypeOption
                {
                    Type = ReminderTypes.LogInsulin,
                    IsSelected = false,
                    IsLastElement = false,
                    TypeString = AppResources.InsulinReminderLabel
                });
            }

            if (IsBGLoggingAvailable)
            {
                ReminderSelectionOptions.Add(new ReminderTypeOption
                {
                    Type = ReminderTypes.LogBloodSugar,
                    IsSelected = false,
                    IsLastElement = !IsUserUnderDiGAProgramActive,
                    TypeString = AppResources.BloodSugarReminderLabel
                });
            }

            if (IsUserUnderDiGAProgramActive)
            {
                ReminderSelectionOptions.Add(new ReminderTypeOption
                {
                    Type = ReminderTypes.SiteRotationReminder,
                    IsSelected = false,
                    IsLastElement = false,
                    TypeString = AppResources.SiteRotationReminderLabel
                });

                ReminderSelectionOptions.Add(new ReminderTypeOption
                {
                    Type = ReminderTypes.InjectPROReminder,
                    IsSelected = false,
                    IsLastElement = true,
                    TypeString = AppResources.ProgramReminderLabel
                });
            }

            // Offers two day types, Daily then Custom, with Custom marked as the last element.
            DayTypeOptions = new ObservableCollection<DayTypeOption>
            {
                new DayTypeOption
                {
                    Type = DayTypes.Daily,
                    IsSelected = false,
                    IsLastElement = false,
                    TypeString = AppResources.DayTypeDailyLabel
                },
                new DayTypeOption
                {
                     Type = DayTypes.Custom,
                     IsSelected = false,
                     IsLastElement = true,
                     TypeString = AppResources.DayTypeCustomLabel
                }
            };


            // Lists the weekdays from Sunday to Saturday, each carrying the DayOfWeek value used
            // in the saved reminder; Saturday is marked as the last element.
            DaysOfTheWeekOptions = new ObservableCollection<DayOfTheWeekOption>
            {
                new DayOfTheWeekOption
                {
                    DayString = AppResources.SundayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Sunday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.MondayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Monday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.TuesdayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Tuesday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.WednesdayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Wednesday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.ThursdayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Thursday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.FridayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Friday,
                    IsLastElement = false
                },
                new DayOfTheWeekOption
                {
                    DayString = AppResources.SaturdayLong,
                    IsSelected = false,
                    DayValue = DayOfWeek.Saturday,
                    IsLastElement = true
                }
            };
        }

        /// <summary>
        /// Only the phase is reset here; the selections remain until OnPageAppearing calls
        /// ResetView.
        /// </summary>
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();

            Phase = NewReminderScreenEntryPhase.ReminderTypeSelection;
        }

        /// <summary>
        /// Makes the picked type the only selection by rebuilding the whole list with IsSelected
        /// true only on the matching Type, using the same feature checks as OnPageAppearing. If the
        /// type is not among the enabled ones, SelectedReminderType becomes null and the phase
        /// stays where it is.
        /// </summary>
        private void SetSelectedReminderType(ReminderTypeOption reminderTypeOption)
        {
            try
            {
                if (reminderTypeOption != null)
                {
                    ReminderSelectionOptions = new ObservableCollection<ReminderTypeOption>();

                    if (IsInsulinLogEnabled)
                    {
                        ReminderSelectionOptions.Add(new ReminderTypeOption
                        {
                            Type = ReminderTypes.LogInsulin,
                            IsSelected = reminderTypeOption.Type == ReminderTypes.LogInsulin ? true : false,
                            IsLastElement = false,
                            TypeString = AppResources.InsulinReminderLabel
                        });
                    }

                    if (IsBGLoggingAvailable)
                    {
                        ReminderSelectionOptions.Add(new ReminderTypeOption
                        {
                            Type = ReminderTypes.LogBloodSugar,
                            IsSelected = reminderTypeOption.Type == ReminderTypes.LogBloodSugar ? true : false,
                            IsLastElement = !IsUserUnderDiGAProgramActive,
                            TypeString = AppResources.BloodSugarReminderLabel
                        });
                    }

                    if (IsUserUnderDiGAProgramActive)
                    {
                        ReminderSelectionOptions.Add(new ReminderTypeOption
                        {
                            Type = ReminderTypes.SiteRotationReminder,
                            IsSelected = reminderTypeOption.Type == ReminderTypes.SiteRotationReminder ? true : false,
                            IsLastElement = false,
                            TypeString = AppResources.SiteRotationReminderLabel
                        });

                        ReminderSelectionOptions.Add(new ReminderTypeOption
                        {
                            Type = ReminderTypes.InjectPROReminder,
                            IsSelected = reminderTypeOption.Type == ReminderTypes.InjectPROReminder ? true : false,
                            IsLastElement = true,
                            TypeString = AppResources.ProgramReminderLabel
                        });
                    }

                    // In ReminderTypeSelection, a non-null selection moves the form to
                    // DayTypeSelection.
                    SelectedReminderType = ReminderSelectionOptions.FirstOrDefault(options => options.IsSelected);
                    UpdateSelectionPhase();
                    // Only the first pick after a reset opens the day-type section; changing the
                    // type later leaves the expanded section as it is.
                    if (_firstTypeSelection)
                    {
                        SetCanSelectDayType();
                        _firstTypeSelection = false;
                    }
                }
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to set reminder type", ex);
            }
        }

        /// <summary>
        /// Handles a picked time: closes the picker, creates the list on first use and appends the
        /// time without checking for duplicates. In TimeOfDateSelection, the UpdateSelectionPhase
        /// call that follows recomputes IsFormComplete.
        /// </summary>
        public void SetSelectedTime(TimeSpan time)
        {
            try
            {
                IsSelectingTime = false;
                if (SelectedTimes == null)
                {
                    SelectedTimes = new ObservableCollection<TimeSpan>();
                }
                SelectedTimes.Add(time);
                RaisePropertyChanged(nameof(SelectedTimes));
                UpdateSelectionPhase();
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to set selected time", ex);
            }
        }

        /// <summary>
        /// Advances at most one step per call and never moves backwards; when phase is null it
        /// starts from the current Phase. For example, in DayTypeSelection with Custom checked, it
        /// moves to DayOfTheWeekSelection and stops there even if weekdays are already checked, and
        /// a later call moves it on. Only TimeOfDateSelection checks form validity, and an unknown
        /// phase value resets the form.
        /// </summary>
        private void UpdateSelectionPhase(NewReminderScreenEntryPhase? phase = null)
        {
            var newPhase = phase ?? Phase;

            switch (newPhase)
            {
                case NewReminderScreenEntryPhase.ReminderTypeSelection:
                    if (SelectedReminderType != null)
                    {
                        Phase = NewReminderScreenEntryPhase.DayTypeSelection;
                    }
                    break;
                case NewReminderScreenEntryPhase.DayTypeSelection:
                    if (SelectedDayType != string.Empty)
                    {
                        Phase = NewReminderScreenEntryPhase.DayOfTheWeekSelection;
                    }
                    break;
                case NewReminderScreenEntryPhase.DayOfTheWeekSelection:
                    if (SelectedDays != string.Empty)
                    {
                        Phase = NewReminderScreenEntryPhase.TimeOfDateSelection;
                    }
                    break;
                case NewReminderScreenEntryPhase.TimeOfDateSelection:
                    CheckFormValidity();
                    break;
                default:
                    ResetView();
                    break;
            }

            // The computed enable flags have no setters, so their change notices are raised here
            // after any phase change.
            RaisePropertyChanged(nameof(IsDayTypeButtonsEnabled));
            RaisePropertyChanged(nameof(IsDayButtonsEnabled));
            RaisePropertyChanged(nameof(IsAddTimeEnabled));
        }

        /// <summary>
        /// The form is complete when a reminder type, at least one time and at least one checked
        /// weekday are all present. The day type itself is not tested; with Daily, every weekday is
        /// already checked.
        /// </summary>
        private void CheckFormValidity()
        {
            IsFormComplete = SelectedReminderType != null
                && SelectedTimes != null && SelectedTimes?.Count != 0 && SelectedDays != string.Empty;
        }

        /// <summary>
        /// Returns the form to its first step: the type section is expanded and the day-type list
        /// is visible. Every selection and option list is cleared, and _firstTypeSelection is set
        /// again.
        /// </summary>
        private void ResetView()
        {
            Phase = NewReminderScreenEntryPhase.ReminderTypeSelection;

            SelectedReminderType = null;
            DayTypeOptions = null;
            IsSelectingTime = false;
            IsFormComplete = false;
            DaysOfTheWeekOptions = null;
            CanSelectDays = false;
            CanSelectDay = false;
            CanSelectType = true;
            CanSelectTimes = false;
            SelectedTimes = null;
            _firstTypeSelection = true;
            CanViewDayType = true;
            CanViewDays = false;
        }

        /// <summary>
        /// Takes the creation callback from the navigation parameter. Any other parameter type
        /// leaves an earlier handler in place.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            if (parameters is EventHandler)
            {
                OnReminderCreatedHandler = (EventHandler)parameters;
            }
        }

        /// <summary>
        /// Removes the most recently added time. On an empty list, RemoveAt(-1) throws
        /// ArgumentOutOfRangeException, and the catch logs it. When SelectedTimes is null, the
        /// assertion reports it and UpdateSelectionPhase still runs.
        /// </summary>
        public void RemoveLastTime()
        {
            try
            {
                Logging.Assert(SelectedTimes != null, "SelectedTimes was null");

                if (SelectedTimes != null)
                {
                    SelectedTimes.RemoveAt(SelectedTimes.Count - 1);
                    RaisePropertyChanged(nameof(SelectedTimes));
                }
                UpdateSelectionPhase();
            }
            catch (Exception ex)
            {
                Logging.Error("Error removing last time", ex);
            }
        }
    }
}
