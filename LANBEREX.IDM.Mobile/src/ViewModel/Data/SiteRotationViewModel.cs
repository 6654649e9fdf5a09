/*
 * Drives the screen where a user enters an insulin dose and its time, optionally picks the body
 * spot it went into, and then stores the dose. On appearing, the past seven days of dose history
 * are reduced to the newest event per site. InitializeInjectionSites then builds a tree of body,
 * group, sub group and fine site, and tags each fine site with how recently it or its coarser
 * parent site was used. Selection moves down that tree through the three selection commands and
 * back up through OnBackButton, and setting a level to null clears the levels below it. Save
 * validates the input and then either stores the dose at once or waits one second before
 * OnSaveAnimationsComplete writes it and closes the modal. Save and the back handler share
 * lastInteractionTime, so a tap within 250 ms of the last accepted one is dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.DoseEvent;
using static LANBEREX.Docstore.Models.InjectionSite;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using System.Timers;

namespace LANBEREX.IDM.Mobile.ViewModel.Data
{
    public class SiteRotationViewModel : BaseBDViewModel
    {
        /// <summary>
        /// Starts true so the page shows its loading state until InitializeInjectionSites finishes.
        /// OnPageAppearing and ClearModel set it back to true.
        /// </summary>
        private bool _isLoading = true;
        private bool _isFromDashboard = true;
        private IList<IDoseEvent> _lastSevenDaysInsulinData = new List<IDoseEvent>();
        private IdmMedication _medication;
        private string _value = string.Empty;
        /// <summary>
        /// Guards only the read and update of lastInteractionTime in OnBackButton. Without it, two
        /// back taps racing on different threads could both pass the 250 ms check.
        /// </summary>
        private object backLock = new object();

        /// <summary>
        /// Holds the front and back BodyGroup trees. ClearModel and InitializeInjectionSites
        /// replace it with a new list instead of clearing it in place, so any holder of the old
        /// reference keeps the old tree.
        /// </summary>
        public List<BodyGroup> Groups;

        public bool isDataAvailable = false;

        private InjectionSiteGroup _selectedGroup;
        private InjectionSiteGroup _subSelectedGroup;
        private InjectionSiteWrapper _selectedSite;
        private string _dataTypeName;
        private string _latestInjectionSite;
        private Color _canvasBackgroundColor;

        private bool _isValueUpdated;
        private bool _isSaving;
        private bool _didDismissArmAlert;
        private bool _areUnitsAndSiteAvailable;
        private bool _areUnitsAvailable;
        private DateTimeOffset _dateTime;

        /// <summary>
        /// Unix milliseconds of the last accepted save or back tap, first set in the constructor.
        /// Save and OnBackButton both ignore calls that arrive less than 250 ms after it.
        /// </summary>
        private long lastInteractionTime;
        /// <summary>
        /// Newest dose event per InjectionSites value from the last seven days. It is null before
        /// LoadInjectionData runs and after ClearModel, and GetLastDoesForSite checks for that.
        /// </summary>
        protected Dictionary<InjectionSites, IDoseEvent> LastInjectionTimes;
        /// <summary>
        /// The one-second delay between a save with a site and the actual write. Save stops any
        /// previous timer before creating a new one, so only the latest save fires.
        /// </summary>
        Timer saveTimer;

        public IdmMedication Medication
        {
            get => _medication;
            set
            {
                _medication = value;
                RaisePropertyChanged(nameof(Medication));
            }
        }

        public ExclusiveRelayCommand<InjectionSiteWrapper> SiteSelectedCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand<InjectionSiteGroup> GroupSelectedCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand<InjectionSiteGroup> SubGroupSelectedCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand SaveCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand BackButtonCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand TutorialCommand
        {
            get;
            set;
        }

        public ExclusiveRelayCommand DismissArmAlertCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved from IoCRegistry on every access rather than held in a field.
        /// </summary>
        protected IDoseLoggingService DoseLoggingService => IoCRegistry.Locate<IDoseLoggingService>();

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
        /// <summary>
        /// Setting this to null returns the whole selection to the top level: it nulls SelectedSite
        /// and SubSelectedGroup and re-enables every site. A non-null value changes nothing else.
        /// Save writes the backing field directly to avoid this cascade.
        /// </summary>
        public InjectionSiteGroup SelectedGroup
        {
            set
            {
                _selectedGroup = value;
                RaisePropertyChanged(nameof(SelectedGroup));

                if (SelectedGroup == null)
                {
                    SelectedSite = null;
                    SubSelectedGroup = null;

                    ClearAllSites();
                }
            }
            get => _selectedGroup;
        }

        /// <summary>
        /// Null here drops the chosen site and re-enables every site but leaves SelectedGroup as it
        /// is, which is how the back button moves up exactly one level.
        /// </summary>
        public InjectionSiteGroup SubSelectedGroup
        {
            set
            {
                _subSelectedGroup = value;
                RaisePropertyChanged(nameof(SubSelectedGroup));

                if (SubSelectedGroup == null)
                {
                    SelectedSite = null;

                    ClearAllSites();
                }
            }
            get => _subSelectedGroup;
        }

        /// <summary>
        /// Kept through Save until OnSaveAnimationsComplete reads its Site. Null means the dose is
        /// stored as InjectionSites.Unspecified.
        /// </summary>
        public InjectionSiteWrapper SelectedSite
        {
            set
            {
                _selectedSite = value;
                RaisePropertyChanged(nameof(SelectedSite));
            }
            get => _selectedSite;
        }

        public string DataTypeName
        {
            get => _dataTypeName;
            set
            {
                _dataTypeName = value;
                RaisePropertyChanged(nameof(DataTypeName));
            }
        }

        public bool IsFromDashboard
        {
            get => _isFromDashboard;
            set
            {
                _isFromDashboard = value;
                RaisePropertyChanged(nameof(IsFromDashboard));
            }
        }

        public string LatestInjectionSite
        {
            get => _latestInjectionSite;
            set
            {
                _latestInjectionSite = value;
                RaisePropertyChanged(nameof(LatestInjectionSite));
            }
        }

        public IList<IDoseEvent> LastSevenDaysInsulinData
        {
            get => _lastSevenDaysInsulinData;
            set
            {
                _lastSevenDaysInsulinData = value;
                RaisePropertyChanged(nameof(LastSevenDaysInsulinData));
            }
        }

        public Color CanvasBackgroundColor
        {
            get => _canvasBackgroundColor;
            set
            {
                _canvasBackgroundColor = value;
                RaisePropertyChanged(nameof(CanvasBackgroundColor));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                // For null, value?.Length is null, and null > 0 evaluates to false, so both null
                // and "" leave IsValueUpdated false.
                IsValueUpdated = value?.Length > 0;
                // True only when a fine site has been tapped and some text is present. It does not
                // check whether the text parses; IsValid does that at save time.
                AreUnitsAndSiteAvailable = IsNodeSelected && IsValueUpdated;
                RaisePropertyChanged(nameof(Value));
                RaisePropertyChanged(nameof(IsValueUpdated));
            }
        }

        public bool IsValueUpdated
        {
            get => _isValueUpdated;
            set
            {
                _isValueUpdated = value;
                RaisePropertyChanged(nameof(IsValueUpdated));
            }
        }

        /// <summary>
        /// Set by Save before the write and reset by ClearModel. On success the page closes instead
        /// of clearing it.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                RaisePropertyChanged(nameof(IsSaving));
            }
        }

        public bool DidDismissArmAlert
        {
            get => _didDismissArmAlert;
            set
            {
                _didDismissArmAlert = value;
                RaisePropertyChanged(nameof(DidDismissArmAlert));
            }
        }

        public bool AreUnitsAndSiteAvailable
        {
            get => _areUnitsAndSiteAvailable;
            set
            {
                _areUnitsAndSiteAvailable = value;
                RaisePropertyChanged(nameof(AreUnitsAndSiteAvailable));
            }
        }

        public bool AreUnitsAvailable
        {
            get => _areUnitsAndSiteAvailable;
            set
            {
                _areUnitsAndSiteAvailable = value;
                RaisePropertyChanged(nameof(AreUnitsAndSiteAvailable));
            }
        }

        /// <summary>
        /// When the dose was taken. Setting it recomputes AreUnitsAndSiteAvailable the same way
        /// Value does, and IsValid rejects any value later than the current clock.
        /// </summary>
        public DateTimeOffset DateTime
        {
            get => _dateTime;
            set
            {
                _dateTime = value;
                AreUnitsAndSiteAvailable = IsNodeSelected && IsValueUpdated;
                RaisePropertyChanged(nameof(DateTime));
                RaisePropertyChanged(nameof(IsValueUpdated));
            }
        }

        public IList<IDoseEvent> PreviousInsulinData
        {
            get;
            set;
        }

        public string Country
        {
            get => CountryCode;
        }

        /// <summary>
        /// Set by SiteSelected and cleared by ClearAllSites. As a plain auto-property, its changes
        /// raise no notification of their own.
        /// </summary>
        public bool IsNodeSelected { get; set; }

        public SiteRotationViewModel()
        {
            // Seeding this with the construction time means a Save or back tap within 250 ms of
            // creation is ignored.
            lastInteractionTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Groups = new List<BodyGroup>();
            SiteSelectedCommand = new ExclusiveRelayCommand<InjectionSiteWrapper>(SiteSelected);
            GroupSelectedCommand = new ExclusiveRelayCommand<InjectionSiteGroup>(GroupSelected);
            SubGroupSelectedCommand = new ExclusiveRelayCommand<InjectionSiteGroup>(SubGroupSelected);
            // Each command calls its handler with a null parameter. The back handler is async, so
            // its task is passed to ContinueWithExceptionLogging rather than awaited by the
            // command.
            SaveCommand = new ExclusiveRelayCommand(() => Save(null));
            BackButtonCommand = new ExclusiveRelayCommand(() => OnBackButton(null).ContinueWithExceptionLogging("Error going back"));
            TutorialCommand = new ExclusiveRelayCommand(() => OnTutorial(null));
            DismissArmAlertCommand = new ExclusiveRelayCommand(() => DismissArmAlert(null));
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Loading is shown again on every appearance, and DateTime is reset to TimeProvider's
            // current time, so a time picked earlier is replaced whenever the page reappears.
            IsLoading = true;
            DateTime = CurrentDateTime();
            // The load starts without being awaited. If the history call throws,
            // InitializeInjectionSites is never reached and IsLoading stays true.
            LoadInjectionData().ContinueWithExceptionLogging("Error loading injection data");
        }

        protected async Task LoadInjectionData()
        {
            // Get the latest 7 days of injections in order to know whats been logged recently

            var latest = await DoseLoggingService.GetDoseHistory(DateTimeOffset.Now.Subtract(TimeSpan.FromDays(7)), DateTimeOffset.Now);
            // A fresh map on each load, so entries from an earlier visit do not linger.
            LastInjectionTimes = new Dictionary<InjectionSites, IDoseEvent>();

            foreach (var injection in latest)
            {
                // Keeps only the newest event per site, whatever order the history arrives in.
                // Example: LeftArmTopInner events at 09:00 and 12:00 leave the 12:00 event in
                // either order. For equal timestamps CompareTo returns 0, so the first one seen
                // stays.
                if (LastInjectionTimes.ContainsKey(injection.Site))
                {
                    var last = LastInjectionTimes[injection.Site].TimeStamp.Value;

                    if (last.CompareTo(injection.TimeStamp.Value) < 0)
                    {
                        LastInjectionTimes[injection.Site] = injection;
                    }
                }
                else
                {
                    LastInjectionTimes[injection.Site] = injection;
                }
            }

            // Builds the site tree from the map just filled; IsLoading is cleared at the end of
            // that method.
            InitializeInjectionSites(LastInjectionTimes);
        }

        public bool IsValid()
        {
            // A dose time later than DateTimeOffset.Now is rejected. This check uses the system
            // clock, not TimeProvider.
            if (DateTime.CompareTo(DateTimeOffset.Now) > 0)
                return false;

            if (Value == null || Value.Length == 0)
                return false;

            // Value must parse through TryGetCultureSpecificDecimalSeparator with the current
            // culture to a number above zero. Null and "" are caught by the previous check, "0"
            // and "-1" fail value <= 0, and text that does not parse fails the try call. NaN is
            // tested explicitly because NaN <= 0 is false and would otherwise pass.
            if (!Value.TryGetCultureSpecificDecimalSeparator(out double value, Localize.GetCurrentCultureInfo())
                || double.IsNaN(value)
                || value <= 0)
            {
                return false;
            }

            return true;
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // ClearModel runs first so nothing from an earlier visit survives. Medication is then
            // taken from the navigation parameter.
            ClearModel();

            // The as cast gives null for anything that is not an IdmMedication, so Medication and
            // DataTypeName both stay null in that case.
            Medication = parameters as IdmMedication;
            if (parameters is IdmMedication)
            {
                DataTypeName = Medication.TranslateName();
            }
        }

        /// <summary>
        /// Resets every user choice to its starting state. ClearAllSites runs before Groups is
        /// replaced, so it re-enables the wrappers of the old tree. The later null setters for
        /// SelectedGroup and SubSelectedGroup then walk the new empty list and do nothing. Value is
        /// set to "" and later to null, and both leave IsValueUpdated false.
        /// </summary>
        public void ClearModel()
        {
            IsLoading = true;
            AreUnitsAndSiteAvailable = false;
            ClearAllSites();
            Medication = null;
            Value = "";
            DataTypeName = null;
            // Uses DateTimeOffset.Now here, while OnPageAppearing later sets it from TimeProvider.
            DateTime = DateTimeOffset.Now;
            Groups = new List<BodyGroup>();
            SelectedGroup = null;
            SubSelectedGroup = null;
            SelectedSite = null;
            LastInjectionTimes = null;
            Value = null;
            IsSaving = false;
        }

        /// <summary>
        /// Validates, debounces and then writes the dose. Everything runs inside a try, so a
        /// failure is logged, the page stays open and nothing reaches the command.
        /// </summary>
        protected void Save(object param)
        {
            try
            {
                if (!IsValid())
                    return;

                // A save less than 250 ms after the last accepted save or back tap is dropped.
                // Example: a last tap at 1,000,000 ms and a save at 1,000,200 ms give 200 < 250,
                // so nothing happens; at 1,000,260 ms the save proceeds.
                if (
                    (DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastInteractionTime) < 250
                )
                {
                    return;
                }

                // Without a chosen site the dose is still saved, immediately and without the
                // animation delay, and it is stored with InjectionSites.Unspecified. Medication must
                // already be set here because its Name is read directly.
                if (SelectedSite == null)
                {
                    analyticsService.TrackEventInBackground("Insulin Logged - Logged", new Dictionary<string, string>() { { "Medication", Medication.Name } });
                    IsSaving = true;
                    // Recording the interaction time blocks a second save within the next 250 ms.
                    lastInteractionTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    OnSaveAnimationsComplete(null, null);
                    return;
                }

                analyticsService.TrackEventInBackground("Site Rotation - Logged", new Dictionary<string, string>() { { "Site", SelectedSite.Id }, { "Medication", Medication.Name } });

                // Rates the chosen dose time as seen from now. Example: a dose dated 80 hours ago
                // gives 80 > 72 and 80 <= 144, so the result is Recently.
                SelectedSite.NewInjection = GetTimeframeFromTime(DateTimeOffset.Now.Subtract(DateTime));

                // Enums compare by their underlying numbers, so NewInjection is capped at the
                // site's existing LastInjection and can only keep that value or go lower in that
                // ordering.
                if (SelectedSite.NewInjection > SelectedSite.LastInjection)
                {
                    SelectedSite.NewInjection = SelectedSite.LastInjection;
                }

                // IsSaving becomes true before the timer starts, so the page can show its saving
                // state during the one-second wait.
                IsSaving = true;
                lastInteractionTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // Re enable all sites
                foreach (InjectionSiteWrapper wrapper in SelectedSite.ParentGroup.InjectionSites)
                {
                    // Sibling wrappers that SiteSelected disabled are turned back on, so the tree
                    // looks normal if it is shown again.
                    wrapper.Enabled = true;
                }

                //Reset these so when we go back if we need to clear them.
                _selectedGroup = null;
                // The backing fields are written directly because the setters would null
                // SelectedSite and clear the sites. OnSaveAnimationsComplete still needs
                // SelectedSite to know which site to store.
                RaisePropertyChanged(nameof(SelectedGroup));

                _subSelectedGroup = null;
                RaisePropertyChanged(nameof(SubSelectedGroup));

                saveTimer?.Stop();
                // One-second delay before the write. System.Timers.Timer repeats by default, so
                // OnSaveAnimationsComplete stops it on the first tick to avoid saving more than
                // once.
                saveTimer = new Timer(1000);
                saveTimer.Elapsed += OnSaveAnimationsComplete;
                saveTimer.Start();
            }
            catch (Exception e)
            {
                Logging.Error("An error occured durring save", e);
            }
        }

        /// <summary>
        /// Writes the dose and closes the modal. It runs either from the timer or directly from
        /// Save's no-site branch with null arguments; in the direct case, stopping saveTimer only
        /// affects an earlier timer, if any.
        /// </summary>
        protected void OnSaveAnimationsComplete(object source, ElapsedEventArgs e)
        {
            if (saveTimer != null)
            {
                saveTimer.Stop();
            }

            // Drops the seconds and sub-second part and keeps the offset. Example: 14:37:52.300
            // +01:00 becomes 14:37:00 +01:00.
            var time = new DateTimeOffset(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, DateTime.Minute, 0, DateTime.Offset);

            // Value is parsed again here. IsValid has already shown that it parses, so the success
            // flag is not checked.
            Value.TryGetCultureSpecificDecimalSeparator(out double x, Localize.GetCurrentCultureInfo());

            // The start and stop times are the same instant, which records the dose as a point in
            // time. SelectedSite may be null on the no-site path, giving InjectionSites.Unspecified.
            DoseLoggingService.SaveInjection(Medication, x, UnitOfMeasure.InsulinUnit, timestampStart: time, timestampEnd: time, site: SelectedSite?.Site ?? InjectionSites.Unspecified);
            // Leaves the modal and passes a toast message that reports success.
            navigationService.GoBackModal(new ToastableMessage() { Message = AppResources.LogDataSuccessMessage });
        }

        protected void OnTutorial(object param)
        {
            analyticsService.TrackEventInBackground("Injection Zone Info Button");
            // The tutorial article id is read from app configuration under a fixed key and opened
            // in ArticleDetailsViewModel.
            navigationService.NavigateTo<ArticleDetailsViewModel>(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-site-rotation-tutorial"), true);
        }

        protected async Task OnBackButton(object param)
        {
            // The check and the timestamp update both happen under backLock, so two overlapping
            // taps cannot both pass. A tap is dropped if less than 250 ms have passed since the
            // last accepted save or back tap.
            lock (backLock)
            {
                if (
                    (DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastInteractionTime) < 250
                )
                {
                    return;
                }

                lastInteractionTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }

            // Each back tap goes up one level: from sub group to group, from group to the body
            // view, and then off the page. Clearing SubSelectedGroup or SelectedGroup runs their
            // setters, which drop the chosen site and re-enable all sites.
            if (SubSelectedGroup != null)
            {
                SubSelectedGroup = null;
            }
            else if (SelectedGroup != null)
            {
                SelectedGroup = null;
            }
            else if (Value != null && Value.Length > 0)
            {
                // If dose text has been typed and no group is open, the user is asked to confirm.
                // Only the quit button runs GoBackCommand; cancel leaves the page as it is.
                AlertEventArgs alertEvent = new AlertEventArgs
                {
                    Title = AppResources.QuitPopupHeader,
                    Message = AppResources.QuitPopupDetail,
                    AlertType = AlertEventType.Other,
                    ExtraViewData = null,
                    Buttons = new List<AlertButtonConfig>
                    {
                        new AlertButtonConfig(AlertButtonType.Default, AppResources.QuitText, () => GoBackCommand.Execute(null)),
                        new AlertButtonConfig(AlertButtonType.Cancel, AppResources.CancelLbl)
                    }
                };

                await notificationService.AlertAsync(alertEvent);
            }
            else
            {
                // Nothing has been entered, so the page is left at once without asking.
                GoBackCommand.Execute(null);
            }
        }

        protected void DismissArmAlert(object param)
        {
            // Only sets the flag; nothing in this class reads it back, so the page binding decides
            // what dismissing does.
            DidDismissArmAlert = true;
        }

        /// <summary>
        /// The fine site's own newest event wins, and historicalSite is used only when the fine
        /// site has none. Returns null before the history is loaded or when neither key is present.
        /// Unlike the three-argument GetTimeframe, it does not compare the two events' times.
        /// </summary>
        public IDoseEvent GetLastDoesForSite(InjectionSites site, InjectionSites historicalSite)
        {
            if (LastInjectionTimes != null && LastInjectionTimes.ContainsKey(site))
            {
                return LastInjectionTimes[site];
            }
            else if (LastInjectionTimes != null && LastInjectionTimes.ContainsKey(historicalSite))
            {
                return LastInjectionTimes[historicalSite];
            }

            return null;
        }

        /// <summary>
        /// Looks the medication up by id in the repository. An id with no record returns "" rather
        /// than null.
        /// </summary>
        public async Task<string> GetMedicationName(string id)
        {
            IdmMedication medication = await IoCRegistry.Locate<IRepositoryService>().GetAsync<IdmMedication>(id);

            if (medication == null)
            {
                return "";
            }

            return medication.TranslateName();
        }

        /// <summary>
        /// Picks whichever of the fine site and its coarse parent site was used more recently and
        /// rates that one. Example: parent 48 hours ago and fine site 96 hours ago gives a larger
        /// siteTS, so the parent wins and the result is VeryRecently. With no parent entry only the
        /// fine site counts, and with neither entry the two-argument overload returns NotRecently.
        /// </summary>
        protected LastInjectionTimeFrame GetTimeframe(InjectionSites site, Dictionary<InjectionSites, IDoseEvent> lastInjectionTimes, InjectionSites parentSite)
        {
            if (lastInjectionTimes.ContainsKey(parentSite))
            {
                if (!lastInjectionTimes.ContainsKey(site))
                {
                    return GetTimeframe(parentSite, lastInjectionTimes);
                }

                TimeSpan parentTS = DateTimeOffset.Now.Subtract(lastInjectionTimes[parentSite].TimeStamp.Value);
                TimeSpan siteTS = DateTimeOffset.Now.Subtract(lastInjectionTimes[site].TimeStamp.Value);

                // A larger elapsed time means an older dose, so a fine site older than its parent
                // defers to the parent. Equal ages go to the fine site, which gives the same
                // rating.
                if (siteTS.CompareTo(parentTS) > 0)
                {
                    return GetTimeframe(parentSite, lastInjectionTimes);
                }
                else
                {
                    return GetTimeframe(site, lastInjectionTimes);
                }
            }
            else
            {
                return GetTimeframe(site, lastInjectionTimes);
            }
        }

        protected LastInjectionTimeFrame GetTimeframe(InjectionSites site, Dictionary<InjectionSites, IDoseEvent> lastInjectionTimes)
        {
            // A site with no event in the loaded seven days is NotRecently.
            if (!lastInjectionTimes.ContainsKey(site))
                return LastInjectionTimeFrame.NotRecently;

            var ts = DateTimeOffset.Now.Subtract(lastInjectionTimes[site].TimeStamp.Value);

            return GetTimeframeFromTime(ts);
        }

        /// <summary>
        /// Sorts an elapsed span into a bucket: up to 72 hours is VeryRecently, over 72 and up to
        /// 144 is Recently, and anything longer is NotRecently. The bounds are inclusive, so
        /// exactly 72.0 hours is still VeryRecently. A negative span, from a time in the future,
        /// also falls into VeryRecently.
        /// </summary>
        public LastInjectionTimeFrame GetTimeframeFromTime(TimeSpan timeSpan)
        {
            if (timeSpan.TotalHours <= 72)
            {
                return LastInjectionTimeFrame.VeryRecently;
            }
            else if (timeSpan.TotalHours <= 144)
            {
                return LastInjectionTimeFrame.Recently;
            }

            return LastInjectionTimeFrame.NotRecently;
        }

        /// <summary>
        /// Replaces Groups with a fresh list holding the front and back bodies, so a reload never
        /// shows a body twice. Each fine site's timeframe is fixed here from the map passed in and
        /// is not recomputed later.
        /// </summary>
        public void InitializeInjectionSites(Dictionary<InjectionSites, IDoseEvent> lastInjectionTimes)
        {
            Groups = new List<BodyGroup>();
            BodyGroup frontBody = new BodyGroup(BodyId.FRONT);
            Groups.Add(frontBody);

            // The thigh group holds six sub groups, left and right by top, middle and bottom, each
            // with an inner and an outer site. Each sub group registers its coarse historical
            // site, and that site is passed as the parent to GetTimeframe for the sub group's fine
            // sites.
            InjectionSiteGroup thighGroup = new InjectionSiteGroup(SiteGroupId.THIGH);
            thighGroup.SelectedCommand = GroupSelectedCommand; // This acts a our group button.
            InjectionSiteGroup subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_THIGH_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftThighTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighTopInner, lastInjectionTimes, InjectionSites.LeftThighTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighTopOuter, lastInjectionTimes, InjectionSites.LeftThighTop)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_THIGH_MIDDLE);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftThighMiddle);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighMiddleInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighMiddleInner, lastInjectionTimes, InjectionSites.LeftThighMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighMiddleOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighMiddleOuter, lastInjectionTimes, InjectionSites.LeftThighMiddle)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_THIGH_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftThighBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighBottomInner, lastInjectionTimes, InjectionSites.LeftThighBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftThighBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftThighBottomOuter, lastInjectionTimes, InjectionSites.LeftThighBottom)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_THIGH_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightThighTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighTopInner, lastInjectionTimes, InjectionSites.RightThighTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighTopOuter, lastInjectionTimes, InjectionSites.RightThighTop)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_THIGH_MIDDLE);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightThighMiddle);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighMiddleInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighMiddleInner, lastInjectionTimes, InjectionSites.RightThighMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighMiddleOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighMiddleOuter, lastInjectionTimes, InjectionSites.RightThighMiddle)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_THIGH_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightThighBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighBottomInner, lastInjectionTimes, InjectionSites.RightThighBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightThighBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightThighBottomOuter, lastInjectionTimes, InjectionSites.RightThighBottom)));
            thighGroup.AddSubInjectionSiteGroup(subThighGroup);

            frontBody.AddGroup(thighGroup);

            // The stomach group reuses the subThighGroup variable. It holds eight sub groups: left
            // and right by top, middle and bottom, plus center top and center bottom. Each has
            // inner, outer, upper and lower sites.
            InjectionSiteGroup stomachGroup = new InjectionSiteGroup(SiteGroupId.STOMACH);
            stomachGroup.SelectedCommand = GroupSelectedCommand; // This acts a our group button.
            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_STOMACH_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftStomachTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachTopInner, lastInjectionTimes, InjectionSites.LeftStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachTopOuter, lastInjectionTimes, InjectionSites.LeftStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachTopUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachTopUpper, lastInjectionTimes, InjectionSites.LeftStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachTopLower, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachTopLower, lastInjectionTimes, InjectionSites.LeftStomachTop)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_STOMACH_MIDDLE);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftStomachMiddle);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachMiddleInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachMiddleInner, lastInjectionTimes, InjectionSites.LeftStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachMiddleOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachMiddleOuter, lastInjectionTimes, InjectionSites.LeftStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachMiddleUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachMiddleUpper, lastInjectionTimes, InjectionSites.LeftStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachMiddleLower, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachMiddleLower, lastInjectionTimes, InjectionSites.LeftStomachMiddle)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_STOMACH_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftStomachBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachBottomInner, lastInjectionTimes, InjectionSites.LeftStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachBottomOuter, lastInjectionTimes, InjectionSites.LeftStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachBottomUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachBottomUpper, lastInjectionTimes, InjectionSites.LeftStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftStomachBottomLower, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftStomachBottomLower, lastInjectionTimes, InjectionSites.LeftStomachBottom)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.CENTER_STOMACH_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.CenterStomachTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterTopInner, lastInjectionTimes, InjectionSites.CenterStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterTopOuter, lastInjectionTimes, InjectionSites.CenterStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterTopUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterTopUpper, lastInjectionTimes, InjectionSites.CenterStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterTopLower, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterTopLower, lastInjectionTimes, InjectionSites.CenterStomachTop)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.CENTER_STOMACH_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.CenterStomachBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterBottomInner, lastInjectionTimes, InjectionSites.CenterStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterBottomOuter, lastInjectionTimes, InjectionSites.CenterStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterBottomUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterBottomUpper, lastInjectionTimes, InjectionSites.CenterStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.StomachCenterBottomLower, SiteSelectedCommand, GetTimeframe(InjectionSites.StomachCenterBottomLower, lastInjectionTimes, InjectionSites.CenterStomachBottom)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_STOMACH_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightStomachTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachTopInner, lastInjectionTimes, InjectionSites.RightStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachTopOuter, lastInjectionTimes, InjectionSites.RightStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachTopUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachTopUpper, lastInjectionTimes, InjectionSites.RightStomachTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachTopLower, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachTopLower, lastInjectionTimes, InjectionSites.RightStomachTop)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_STOMACH_MIDDLE);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightStomachMiddle);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachMiddleInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachMiddleInner, lastInjectionTimes, InjectionSites.RightStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachMiddleOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachMiddleOuter, lastInjectionTimes, InjectionSites.RightStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachMiddleUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachMiddleUpper, lastInjectionTimes, InjectionSites.RightStomachMiddle)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachMiddleLower, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachMiddleLower, lastInjectionTimes, InjectionSites.RightStomachMiddle)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_STOMACH_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightStomachBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachBottomInner, lastInjectionTimes, InjectionSites.RightStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachBottomOuter, lastInjectionTimes, InjectionSites.RightStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachBottomUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachBottomUpper, lastInjectionTimes, InjectionSites.RightStomachBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightStomachBottomLower, SiteSelectedCommand, GetTimeframe(InjectionSites.RightStomachBottomLower, lastInjectionTimes, InjectionSites.RightStomachBottom)));
            stomachGroup.AddSubInjectionSiteGroup(subThighGroup);

            frontBody.AddGroup(stomachGroup);

            // The back body holds the buttock and arm groups. Across both bodies the tree has 60
            // fine sites.
            BodyGroup backBody = new BodyGroup(BodyId.BACK);
            Groups.Add(backBody);

            // Four buttock sub groups, interior and outer on each side, each with an upper and a
            // lower site.
            InjectionSiteGroup buttockGroup = new InjectionSiteGroup(SiteGroupId.BUTTOCK);
            buttockGroup.SelectedCommand = GroupSelectedCommand; // This acts a our group button.
            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_BUTTOCK_INTERIOR);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftInteriorButtock);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftInteriorButtockUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftInteriorButtockUpper, lastInjectionTimes, InjectionSites.LeftInteriorButtock)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftInteriorButtockLower, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftInteriorButtockLower, lastInjectionTimes, InjectionSites.LeftInteriorButtock)));
            buttockGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_BUTTOCK_OUTTER);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftOutterButtock);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftOutterButtockUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftOutterButtockUpper, lastInjectionTimes, InjectionSites.LeftOutterButtock)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftOutterButtockLower, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftOutterButtockLower, lastInjectionTimes, InjectionSites.LeftOutterButtock)));
            buttockGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_BUTTOCK_INTERIOR);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightInteriorButtock);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightInteriorButtockUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.RightInteriorButtockUpper, lastInjectionTimes, InjectionSites.RightInteriorButtock)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightInteriorButtockLower, SiteSelectedCommand, GetTimeframe(InjectionSites.RightInteriorButtockLower, lastInjectionTimes, InjectionSites.RightInteriorButtock)));
            buttockGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_BUTTOCK_OUTTER);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightOutterButtock);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightOutterButtockUpper, SiteSelectedCommand, GetTimeframe(InjectionSites.RightOutterButtockUpper, lastInjectionTimes, InjectionSites.RightOutterButtock)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightOutterButtockLower, SiteSelectedCommand, GetTimeframe(InjectionSites.RightOutterButtockLower, lastInjectionTimes, InjectionSites.RightOutterButtock)));
            buttockGroup.AddSubInjectionSiteGroup(subThighGroup);

            backBody.AddGroup(buttockGroup);

            // Four arm sub groups, top and bottom on each side, each with an inner and an outer
            // site.
            InjectionSiteGroup armGroup = new InjectionSiteGroup(SiteGroupId.ARM);
            armGroup.SelectedCommand = GroupSelectedCommand; // This acts a our group button.
            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_ARM_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightArmTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightArmTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightArmTopInner, lastInjectionTimes, InjectionSites.RightArmTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightArmTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightArmTopOuter, lastInjectionTimes, InjectionSites.RightArmTop)));
            armGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.RIGHT_ARM_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.RightArmBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightArmBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.RightArmBottomInner, lastInjectionTimes, InjectionSites.RightArmBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.RightArmBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.RightArmBottomOuter, lastInjectionTimes, InjectionSites.RightArmBottom)));
            armGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_ARM_TOP);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftArmTop);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftArmTopInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftArmTopInner, lastInjectionTimes, InjectionSites.LeftArmTop)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftArmTopOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftArmTopOuter, lastInjectionTimes, InjectionSites.LeftArmTop)));
            armGroup.AddSubInjectionSiteGroup(subThighGroup);

            subThighGroup = new InjectionSiteGroup(SiteGroupId.LEFT_ARM_BOTTOM);
            subThighGroup.AddHistoricalInjectionSite(InjectionSites.LeftArmBottom);
            subThighGroup.SubSelectedCommand = SubGroupSelectedCommand; // This acts a our sub group button.
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftArmBottomInner, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftArmBottomInner, lastInjectionTimes, InjectionSites.LeftArmBottom)));
            subThighGroup.AddInjectionSite(new InjectionSiteWrapper(InjectionSites.LeftArmBottomOuter, SiteSelectedCommand, GetTimeframe(InjectionSites.LeftArmBottomOuter, lastInjectionTimes, InjectionSites.LeftArmBottom)));
            armGroup.AddSubInjectionSiteGroup(subThighGroup);

            backBody.AddGroup(armGroup);

            // IsLoading is cleared only after the whole tree has been built.
            IsLoading = false;
        }

        /// <summary>
        /// Re-enables every wrapper in each group's InjectionSites and clears the site-picked
        /// flags. It walks the current Groups, so after Groups has been replaced the old tree is
        /// not touched.
        /// </summary>
        protected void ClearAllSites()
        {
            foreach (BodyGroup body in Groups)
            {
                foreach (InjectionSiteGroup group in body.Groups)
                {
                    foreach (InjectionSiteWrapper wrapper in group.InjectionSites)
                    {
                        wrapper.Enabled = true;
                    }

                    // These resets sit inside the group loop, so they happen only when Groups
                    // contains at least one group.
                    IsNodeSelected = false;
                    AreUnitsAndSiteAvailable = false;
                }
            }
        }

        protected void SiteSelected(InjectionSiteWrapper wrapper)
        {
            // Only the tapped wrapper stays enabled among its parent group's sites, matched by
            // reference, and the others are disabled. Sites in other sub groups keep their state.
            foreach (InjectionSiteWrapper siteWrapper in wrapper.ParentGroup.InjectionSites)
            {
                siteWrapper.Enabled = (siteWrapper == wrapper);
            }

            SelectedSite = wrapper;
            
            IsNodeSelected = true;
            // Needs both a site and dose text, so tapping a site before typing leaves this false
            // until Value is set.
            AreUnitsAndSiteAvailable = IsNodeSelected && IsValueUpdated;
        }

        protected void GroupSelected(InjectionSiteGroup group)
        {
            // A null argument runs the setter's clearing cascade, the same as the back button.
            SelectedGroup = group;
        }

        protected void SubGroupSelected(InjectionSiteGroup group)
        {
            SubSelectedGroup = group;
        }

        public DateTimeOffset CurrentDateTime()
        {
            // Dose times come from TimeProvider, while IsValid and the debounce compare against
            // DateTimeOffset.Now.
            return TimeProvider.CurrentDateTime;
        }
    }
}
