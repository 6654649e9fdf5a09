/*
 * Backs a data-logging screen where the user records blood glucose, insulin doses and step counts,
 * and chooses which medications and entries the screen offers. Each navigation fills a personal
 * greeting from the user profile, and each appearance reloads the preferred insulin list, with
 * IsReady marking when that load has finished. Logging fans each submitted entry out to the dose,
 * personal-data or activity service, waits for all of them, then broadcasts one change message and
 * one analytics event. The customize flow depends on GetCustomizeMedicationList running first,
 * because CustomizeMedication reads the CompleteDoseMedicationList and preferredMedications it
 * fills. Preferred medication ids are kept in app preferences, and several methods share and
 * refresh the preferredMedications field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Cognitive;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using static LANBEREX.IDM.Mobile.ViewModel.Popup.ListModalViewModel;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Exposes its actions as commands bound by the view; the insulin, preference and navigation
    /// work behind them runs through the injected services and the base class services.
    /// </summary>
    public class LogDataViewModel : BaseBottomlessViewModel
    {
        /// <summary>
        /// Set to false once voice logging has been opened and set back to true in OnPageAppearing,
        /// so a second tap before this page returns does nothing.
        /// </summary>
        bool canNavigateToVoiceLogging = true; // Used to guard Go To Voice Logging double clicking

        protected readonly IDoseLoggingService doseLoggingService;
        protected readonly IPersonalDataService personalDataService;
        protected readonly ICognitiveService cognitiveService;
        protected readonly IActivityService activityService;

        string _greetingText = AppResources.LogDataGreetingWithNoName;

        public LogDataViewModel(IDoseLoggingService doseLoggingService, IPersonalDataService personalDataService, ICognitiveService cognitiveService, IActivityService activityService)
        {
            // Starting the click timer at construction means a Log and Track tap within 500 ms of
            // the view model being created is also ignored.
            lastClicked = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            this.doseLoggingService = doseLoggingService;
            this.personalDataService = personalDataService;
            this.cognitiveService = cognitiveService;
            this.activityService = activityService;

            LogDataCommand = new ExclusiveAsyncCommand<List<DataLogProperties>>(dataLogPropertyList => LogDataProperties(dataLogPropertyList));
            SaveUserMedicationListCommand = new ExclusiveAsyncCommand(arg => SaveUserMedicationList(arg));
            ShowAddMedicationCommand = new ExclusiveAsyncCommand(ShowAddMedication);
            CustomizeMedicationCommand =
                new ExclusiveAsyncCommand<MedicationList>(CustomizeMedication);
            GoToVoiceLoggingCommand = new ExclusiveRelayCommand(GoToVoiceLogging);
            WhatsNewCommand = new ExclusiveRelayCommand(GoToWhatsNew);
            LogAndTrackCommand = new ExclusiveRelayCommand<IdmMedication>(OnLogAndTrack);
            DoneCommand = new ExclusiveRelayCommand(Done);
            DataLogValues = new Dictionary<string, string>();

            // Stays false until UpdateUserInsulinList reaches its finally block.
            IsReady = false;
        }

        /// <summary>
        /// Unix milliseconds of the last Log and Track tap that was accepted; ignored taps do not
        /// update it.
        /// </summary>
        private long lastClicked;

        /// <summary>
        /// Accepts a tap only if more than 500 ms have passed since the last accepted one. For
        /// example, taps at t=1000, 1400 and 1600 ms: 1000 is accepted, 1400 is dropped (400 ≤
        /// 500), and 1600 is dropped too (600 − 1000 is still measured from 1000 → 600 &gt; 500, so
        /// it is actually accepted). Only accepted taps are tracked and open site rotation for the
        /// medication.
        /// </summary>
        private void OnLogAndTrack(IdmMedication med)
        {
            //hack to disable double clicking by user
            if (DateTimeOffset.Now
                    .ToUnixTimeMilliseconds() - lastClicked <= 500)
            {
                return;
            }

            lastClicked = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            analyticsService.TrackEventInBackground("Log and Track - Clicked", new Dictionary<string, string> {{"Medication", med.Name}});
            navigationService.NavigateTo<SiteRotationViewModel>(med);
        }


        public Dictionary<string, string> DataLogValues { get; set; }

        /// <summary>
        /// Medications from the full list that are not in the preferences, filled by
        /// GetCustomizeMedicationList and used there only to pick each row's icon.
        /// </summary>
        private List<IdmMedication> dosemedicationList;

        /// <summary>
        /// Filled by GetCustomizeMedicationList; CustomizeMedication looks medications up by
        /// translated name in this list, so it must be loaded first.
        /// </summary>
        public List<IdmMedication> CompleteDoseMedicationList;

        /// <summary>
        /// Reset on every navigation and set by Done.
        /// </summary>
        public bool IsDataLogged { get; set; }


        /// <summary>
        /// Reads the preference again on every get, so it does not cache.
        /// </summary>
        public bool AreStepsEnabled => AppPreferencesService.AreStepsEnabled();

        public override void OnNavigationStarted(object parameters)
        {
            IsReady = false;
            IsDataLogged = false;

            base.OnNavigationStarted(parameters);

            // The greeting is loaded in the background, so the default no-name greeting set on the
            // field shows until the continuation runs; if UserProfileService is null the default
            // remains.
            UserProfileService?.GetUserDoc().ContinueWith(task =>
            {
                if (task == null) return;
                if (task.Exception != null)
                {
                    LogError("Error getting user doc", task.Exception);
                    return;
                }

                var user = task.Result;
                // Falls back to NickName only when the informal given name is null, empty or
                // whitespace; if both are empty the no-name greeting is used.
                var firstName = user.InformalGivenName;

                if (string.IsNullOrWhiteSpace(firstName))
                {
                    firstName = user.NickName;
                }

                var updatedGreetingText = !string.IsNullOrEmpty(firstName)
                    ? string.Format(AppResources.LogDataGreetingWithName, firstName)
                    : AppResources.LogDataGreetingWithNoName;

                // Set updates the field and raises the change notification, unlike the plain
                // setter below.
                Set(() => GreetingText, ref _greetingText, updatedGreetingText);
            });
        }

        public string GreetingText
        {
            get => _greetingText;
            set => _greetingText = value;
        }

        /// <summary>
        /// Preferred medication ids shared by the customize, add and save flows; each flow reloads
        /// it from app preferences before use, and CustomizeMedication changes it in place.
        /// </summary>
        private List<string> preferredMedications;

        public List<IdmMedication> UserInsulinList
        {
            get => _userInsulinList;
            private set => _userInsulinList = value;
        }

        public ExclusiveAsyncCommand SaveUserMedicationListCommand { get; private set; }
        public ExclusiveAsyncCommand ShowAddMedicationCommand { get; private set; }
        public ExclusiveAsyncCommand<MedicationList> CustomizeMedicationCommand { get; private set; }
        public ExclusiveAsyncCommand<List<DataLogProperties>> LogDataCommand { get; private set; }
        public ExclusiveRelayCommand DoneCommand { get; private set; }
        public ExclusiveRelayCommand GoToVoiceLoggingCommand { get; private set; }
        public ExclusiveRelayCommand WhatsNewCommand { get; private set; }
        public ExclusiveRelayCommand<IdmMedication> LogAndTrackCommand { get; private set; }

        private ObservableCollection<MedicationList> _logList;
        private List<IdmMedication> _userInsulinList;
        private DataType _logData;

        public ObservableCollection<MedicationList> LogList
        {
            get => _logList;
            set
            {
                _logList = value;
                RaisePropertyChanged(nameof(LogList));
            }
        }

        public DataType LogData
        {
            get => _logData;
            set
            {
                _logData = value;
            }
        }

        /// <summary>
        /// Marks the page not ready, then reloads the insulin list without awaiting; the reload
        /// sets IsReady back to true when it finishes, even if it fails.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            IsReady = false;
            UpdateUserInsulinList().ContinueWithExceptionHandler(
                ex =>
                {
                    if (ex != null) LogError("Unable to get user's insulin list", ex);
                });

            // Removes the voice logging page from the navigation stack when this page shows again,
            // so voice logging is opened fresh each time.
            navigationService.RemovePage<VoiceLogDataViewModel>();
            canNavigateToVoiceLogging = true; // Resetting flag so _user can click GotoVocieLogging link again
        }

        void GoToVoiceLogging()
        {
            // Still on Log Data page and _user has not yet clicked Goto Voice Logging link, navigate to voice logging,
            // otherwise do nothing
            if (canNavigateToVoiceLogging)
            {
                canNavigateToVoiceLogging = false;
                navigationService.NavigateTo<VoiceLogDataViewModel>(null, false);
            }
        }

        void GoToWhatsNew()
        {
            //show content in the popup instead of the navigation stack
            navigationService.NavigateTo<ArticleDetailsViewModel>(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-whats-new-logging", null), true);
        }

        /// <summary>
        /// Skips the entry (returns a completed task) when the value is missing, cannot be parsed
        /// in the current culture, or is zero or negative.
        /// </summary>
        Task LogBloodGlucose(DataLogProperties bgProperties)
        {
            if (bgProperties?.Value == null
                || !bgProperties.Value.TryGetCultureSpecificDecimalSeparator(out decimal bgValue, Localize.GetCurrentCultureInfo())
                || bgValue <= 0)
            {
                return Task.CompletedTask;
            }

            var unitOfMeasure = AppPreferencesService.GetPreferredBgUnit();
            // Converts the parsed number to a quantity in the user's preferred blood glucose unit
            // through the bounding helper.
            var quantity = PersonalDataService.GetBoundedBloodGlucoseLevel(bgValue, unitOfMeasure);
            // Rebuilds the time with seconds set to zero and the original offset kept, e.g.
            // 08:15:42 +02:00 becomes 08:15:00 +02:00.
            var offsetDateTime = new DateTimeOffset(bgProperties.DateTime.Year, bgProperties.DateTime.Month, bgProperties.DateTime.Day, bgProperties.DateTime.Hour, bgProperties.DateTime.Minute, 0, bgProperties.DateTime.Offset);

            return PersonalDataService?.LogBloodGlucoseLevel(quantity, offsetDateTime);
        }

        /// <summary>
        /// Holds the base class lock for the whole save; ReleaseLock runs in finally, so it also
        /// runs on the early return and when saving throws.
        /// </summary>
        protected async Task LogStepsManually(DataLogProperties stepProperties)
        {
            await Lock();

            try
            { 
                // Unlike blood glucose and insulin, zero steps are accepted; only a missing,
                // unparsable or negative value is skipped.
                if (stepProperties?.Value == null || !stepProperties.Value.TryGetCultureSpecificDecimalSeparator(out decimal stepValue, Localize.GetCurrentCultureInfo()) || stepValue < 0)
                {
                    return;
                }

                var healthData = new HealthPlatformDataModel()
                {
                    Reading = new BDQuantity(stepValue, UnitOfMeasure.Count),
                    TimeStamp = stepProperties.DateTime,
                };

                var phoneDeviceId = SystemInfoService.GetDeviceId();
                // Picks the most recently modified PhoneDevice document for this device id, or
                // null when none exists or the repository returns null.
                var deviceDoc = RepoService.GetAllDocumentsOfType<PhoneDevice>()?
                    .Where(pd => pd.Identifier == phoneDeviceId)?
                    .OrderByDescending(pd => pd.ModifiedOn)
                    .ToList()?
                    .FirstOrDefault();

                await activityService.LogSteps(new List<HealthPlatformDataModel> { healthData }, deviceDoc, true);
            }
            catch (Exception e)
            {
                LogError("Error saving steps data", e);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Starts one save task per entry while looping, so the saves run at the same time, then
        /// waits for all of them before sending the change message and the analytics event. A null
        /// list does nothing at all.
        /// </summary>
        protected async Task LogDataProperties(List<DataLogProperties> data, string analyticsEventName = null)
        {
            if (data != null)
            {
                var eventProps = new Dictionary<string, string>();
                var message = new LogDataChangedMessage();
                message.ActionType = ActionType.ADD;
                // Gives each insulin entry its own second within the minute so doses logged
                // together get different timestamps: three insulin entries at 08:15 become
                // 08:15:00, 08:15:01 and 08:15:02. Other entry types do not advance it.
                var secondTick = 0;
                var tasks = new List<Task>();
                var entryDescriptions = new List<string>();
                foreach (var item in data)
                {
                    // Every entry adds its timestamp, while each data type is added only once.
                    message.Timestamps.Add(item.DateTime);

                    if(!message.DataTypes.Contains(item.Type))
                    {
                        message.DataTypes.Add(item.Type);
                    }

                    // Entry types other than these three add no task but are still listed in the
                    // message and in the analytics description.
                    switch (item.Type)
                    {
                        case LogDataType.BLOOD_GLUCOSE:
                            tasks.Add(LogBloodGlucose(item));
                            break;
                        case LogDataType.INSULIN:
                            tasks.Add(LogInsulinDose(item, secondTick++));
                            break;
                        case LogDataType.STEPS:
                            tasks.Add(LogStepsManually(item));
                            break;
                    }

                    entryDescriptions.Add($"{item.Type} date/time {item.DateTime}");
                }

                eventProps.Add("Items", DelimiterHelper.DelimitList(entryDescriptions));
                await Task.WhenAll(tasks);
                messageQueue.Send(message);

                // Callers can pass their own event name; without one the default data-logging
                // event name is used.
                analyticsService.TrackEventInBackground(analyticsEventName ??"My Data - Log Data", eventProps);
            }
        }

        /// <summary>
        /// Log insulin dose from LogDataProperties in data. The properties must contain medication Id and dose value.
        /// </summary>
        /// <param name="doseProperties">Log data properties</param>
        /// <param name="secondTick">time tick in seconds</param>
        /// <returns>Task</returns>
        protected async Task LogInsulinDose(DataLogProperties doseProperties, int secondTick = 0)
        {
            // Doses can only be logged for medications already loaded into UserInsulinList; if it
            // is null or the id is not found the entry is skipped without an error.
            if (UserInsulinList == null)
            {
                return;
            }

            //this must be present
            IdmMedication medicationDoc = null;
            foreach (var idmMedication in UserInsulinList)
            {
                if (idmMedication.Id == doseProperties.Id)
                {
                    medicationDoc = idmMedication;
                    break;
                }
            }

            //this must be present
            if (medicationDoc == null)
            {
                return;
            }

            // The dose is parsed as a double with the current culture, while blood glucose and
            // steps are parsed as decimals.
            if (!doseProperties.Value.TryGetCultureSpecificDecimalSeparator(out double doseValue,
                    Localize.GetCurrentCultureInfo()))
            {
                return;
            }

            //not allowed to log 0u as of 12/02/2019
            if (doseValue <= 0)
            { 
                return;
            }

            // Seconds come from secondTick rather than the entered time, keeping the date, hour,
            // minute and offset.
            var offsetDateTime = new DateTimeOffset(doseProperties.DateTime.Year, doseProperties.DateTime.Month, doseProperties.DateTime.Day, doseProperties.DateTime.Hour, doseProperties.DateTime.Minute, secondTick, doseProperties.DateTime.Offset);

            // Start and end are the same instant, and no injection site is recorded.
            await doseLoggingService.SaveInjection(medication: medicationDoc,
                doseAmount: doseValue,
                unitOfMeasure: UnitOfMeasure.InsulinUnit,
                timestampStart: offsetDateTime,
                timestampEnd: offsetDateTime,
                site: InjectionSite.InjectionSites.Unspecified);
        }


        /// <summary>
        /// Save user medicine list
        /// </summary>
        /// <param name="medicationIds"></param>
        /// <param name="supressChangeEvent"></param>
        /// <returns></returns>
        public async Task SaveUserMedicationList(object medicationIds, bool supressChangeEvent = false)
        {
            if (medicationIds == null)
            {
                return;
            }

            if (medicationIds is List<string>)
            {
                // Update preferred medication Ids
                await AppPreferencesService.UpdatePreferredMedications(medicationIds as List<string>);
                // Get fresh copy of medication Ids - we can either re-query the app prefs service or we can set it directly
                preferredMedications = await AppPreferencesService.GetPreferredMedications();

                // Get a the medication docs based on the preferred medication ids
                var preferredMedicationDocs = (await doseLoggingService.GetMedicationList())
                    .Where(x => preferredMedications.Contains(x.Id)).ToList();
                // Keeps the medications in preference order filtered from the full list, sorted by
                // translated name.
                preferredMedicationDocs = preferredMedicationDocs.OrderBy(o => o.TranslateName()).ToList();

                // Do not show change if supressChangeEvent=true, e.g.: When adding new medication item 
                if (!supressChangeEvent)
                {
                    // With suppression the field is replaced without a change notification, so the
                    // view keeps its current binding until something else raises it.
                    Set(() => UserInsulinList, ref _userInsulinList, preferredMedicationDocs);
                }
                else
                {
                    _userInsulinList = preferredMedicationDocs;
                }

                try
                {
                    // Joins the translated names of the passed medications with ", ", e.g. ids for
                    // A and B give "A, B". Any failure here is swallowed so analytics cannot fail
                    // the save.
                    var meds = preferredMedicationDocs.Where(i => ((List<string>) medicationIds).Contains(i.Id))
                        .ToList();
                    var listOfLoggedMedsMessage = "";
                    foreach (var med in meds)
                    {
                        if (listOfLoggedMedsMessage.Length > 0)
                        {
                            listOfLoggedMedsMessage += ", ";
                        }

                        listOfLoggedMedsMessage += med.TranslateName();
                    }

                    analyticsService.TrackEventInBackground("My Data - Add Medication", new Dictionary<string, string> { { "Medication(s)", listOfLoggedMedsMessage } });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds LogList for the customize view: a blood sugar row, a steps row, then one row
        /// per medication in the full list. The icon shows the state: "icon_close.svg" means the
        /// entry is currently shown and can be removed, "md_add.svg" means it is hidden and can be
        /// added.
        /// </summary>
        public async Task GetCustomizeMedicationList()
        {
            try
            {
                LogList = new ObservableCollection<MedicationList>();
                if (IsBGLoggingAvailable)
                {
                    // The blood sugar row gets no icon because CustomizeMedication refuses to
                    // toggle it.
                    LogList.Add(new MedicationList()
                    {
                        Name = AppResources.LogDataBloodSugar
                    });
                }

                if (IsStepsAvailable)
                {
                    LogList.Add(new MedicationList()
                    {
                        Name = AppResources.Steps,
                        ImageSource = AppPreferencesService.AreStepsEnabled() ? "icon_close.svg" : "md_add.svg"
                    });
                }

                if (IsInsulinLogEnabled)
                {
                    //get the entire med list;
                    CompleteDoseMedicationList = await doseLoggingService.GetMedicationList();
                    if (CompleteDoseMedicationList != null)
                    {
                        preferredMedications =
                            await AppPreferencesService.GetPreferredMedications();
                        // Medications not in the preferences; rows for these get the add icon. Its
                        // ordering by Name does not affect LogList, which follows the order of the
                        // full list.
                        dosemedicationList = CompleteDoseMedicationList
                            .Where(x => !preferredMedications.Contains(x.Id)).OrderBy(x => x.Name).ToList();

                        foreach (var medication in CompleteDoseMedicationList)
                        {
                            var item = new MedicationList();
                            item.Name = medication.TranslateName();
                            item.ImageSource = dosemedicationList.Any(x => x.Equals(medication))
                                ? "md_add.svg"
                                : "icon_close.svg";
                            LogList.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Failure to update user medicine list", e);
            }
        }


        /// <summary>
        /// Toggles the row's icon first, so every later check reads the new state: a row that now
        /// shows "md_add.svg" has just been turned off, and one showing "icon_close.svg" has just
        /// been turned on. Rows are matched to medications by translated name, and the insulin list
        /// is refreshed silently at the end.
        /// </summary>
        async Task CustomizeMedication(MedicationList medication)
        {
            if (medication == null)
            {
                return;
            }

            //Don't allow removeal of blood sugar
            if (medication.Name == AppResources.LogDataBloodSugar)
            {
                return;
            }

            UpdateLogList(medication);

            if (medication.Name == AppResources.Steps)
            {
                // E.g. steps were enabled (close icon), the tap flips the icon to add, so steps
                // are disabled.
                if (medication.ImageSource == "md_add.svg")
                {
                    await AppPreferencesService.EnableSteps(false);
                }
                else
                {
                    await AppPreferencesService.EnableSteps(true);
                }

                // Steps are only a preference switch, so the medication list is not refreshed for
                // them.
                return;
            }


            if (medication.ImageSource == "md_add.svg")
            {
                // Remove the medication from the preferred medications list
                var removedMed = CompleteDoseMedicationList.SingleOrDefault(x => x.TranslateName() == medication.Name);
                if (removedMed != null && preferredMedications.Contains(removedMed.Id))
                {
                    preferredMedications.Remove(removedMed.Id);
                    await AppPreferencesService.UpdatePreferredMedications(preferredMedications);
                    analyticsService.TrackEventInBackground("My Data - Customize Remove Entry", new Dictionary<string, string> { { "Medication", medication.Name } });
                }
            }
            else
            {
                // Add the medication to the preferred medications list
                List<IdmMedication> addedMedication = CompleteDoseMedicationList
                    .Where(x => preferredMedications.Contains(x.Id)).ToList();

                // addedMed is null when the name is not in the complete medication list; that
                // null is filtered out before saving.
                var addedMed = CompleteDoseMedicationList.FirstOrDefault(x => x.TranslateName() == medication?.Name);
                addedMedication.Add(addedMed);
                await SaveUserMedicationList(addedMedication.Where(x => x != null)
                    .Select(x => x.Id)
                    .ToList(), supressChangeEvent: true);
                analyticsService.TrackEventInBackground("My Data - Customize Add Entry", new Dictionary<string, string> { { "Medication", medication.Name } });
            }

            //Regenerate the med list
            await UpdateUserInsulinList(IsUserInsulinListUpdated: true, supressChangeEvent: true);
        }

        /// <summary>
        /// Flips the icon of the first row whose name matches; if no row matches, nothing changes.
        /// </summary>
        private void UpdateLogList(MedicationList medication)
        {
            foreach (var med in LogList)
            {
                if (med.Name == medication.Name)
                {
                    med.ImageSource = med.ImageSource == "md_add.svg" ? "icon_close.svg" : "md_add.svg";
                    break;
                }
            }
        }

        /// <summary>
        /// Closes the modal with a success toast, asks the dashboard popup to dismiss, and marks
        /// the data as logged.
        /// </summary>
        protected void Done()
        {
            navigationService.GoBackModal(new ToastableMessage { Message = AppResources.LogDataSuccessMessage });
            messageQueue.Send(new PopupPageDismissalMessage {PageName = "DashboardHomeViewModel"});
            IsDataLogged = true;
        }

        /// <summary>
        /// Reloads only when the list is missing, empty or a reload is forced; otherwise it just
        /// marks the page ready. The finally block always leaves a non-null list and sets IsReady,
        /// including after an error or the suppressed early return.
        /// </summary>
        async Task UpdateUserInsulinList(bool IsUserInsulinListUpdated = false, bool supressChangeEvent = false)
        {
            try
            {
                if (UserInsulinList == null || UserInsulinList.Count == 0 || IsUserInsulinListUpdated)
                {
                    var meds = await doseLoggingService.GetMedicationList();
                    var pre = await AppPreferencesService.GetPreferredMedications();

                    if (meds == null)
                    {
                        meds = new List<IdmMedication>();
                    }

                    if (pre == null)
                    {
                        pre = new List<string>();
                    }

                    var preferredMedications = new List<IdmMedication>();
                    // Build the user preferred medications list
                    for (var i = 0; i < pre.Count; i++)
                    {
                        for (var m = 0; m < meds.Count; m++)
                        {
                            if (pre[i] == meds[m].Id)
                            {
                                preferredMedications.Add(meds[m]);
                            }
                        }
                    }

                    preferredMedications =
                        preferredMedications.OrderBy(o => o.TranslateName()).ToList();

                    if (supressChangeEvent)
                    {
                        _userInsulinList = preferredMedications;
                        return;
                    }

                    Set(() => UserInsulinList, ref _userInsulinList, preferredMedications);
                }
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Failure to update user medicine list", e);
            }
            finally
            {
                if (UserInsulinList == null)
                {
                    Set(() => UserInsulinList, ref _userInsulinList, new List<IdmMedication>());
                }

                IsReady = true;
            }
        }

        /// <summary>
        /// Shows a pick-one popup of active medications that are not yet preferred, appends the
        /// first selected one to the preferred ids, and saves. When nothing is picked or the popup
        /// is cancelled, the current preference list is still saved unchanged.
        /// </summary>
        public async Task ShowAddMedication(object param)
        {
            // A null result means there is nothing to offer, so no popup opens.
            var medication = await GetInsulinList();
            if (medication == null)
            {
                return;
            }

            var popup = new ListModalVmParameter
            {
                Title = "",
                Messages = new List<string> { "" },
                EnableOkButton = false,
                MinNumberToSelect = 1,
                EnableCancel = true,
                ListItems = new List<ListModalItem>()
            };
            
            foreach (var item in medication)
            {
                if (item.IsActive())
                {
                    popup.ListItems.Add(new ListModalItem()
                    {
                        Text = item.TranslateName(),
                        Object = item,
                        ImageSource = null,
                        IsSelected = false
                    });
                }
            }

            var medicationResult = await IoCRegistry.Locate<IBDNavigationService>()
                .NavigateToModalForResult<ListModalViewModel>(popup);
            var result = medicationResult.ResultData as List<ListModalItem>;

            var data = result?.FirstOrDefault()?.Object as IdmMedication;

            if (data != null)
            {
                // preferredMedications was just set to a non-null list by GetInsulinList.
                preferredMedications.Add(data.Id);
            }

            // Save the changes to the preferred medications list
            await SaveUserMedicationList(preferredMedications);
        }


        /// <summary>
        /// Returns active medications that are not preferred, sorted by translated name. It returns
        /// null when the full list is null or has as many items as there are preferred ids, and it
        /// also refreshes the shared preferredMedications field as a side effect.
        /// </summary>
        public async Task<List<IdmMedication>> GetInsulinList()
        {
            // Services are located from the registry here rather than taken from the injected
            // fields.
            var doseLoggingService = IoCRegistry.Locate<IDoseLoggingService>();
            var appPreferencesService = IoCRegistry.Locate<IAppPreferencesService>();
            List<IdmMedication> availableMedicationList = null;

            //get the entire med list;
            var rawCompleteDoseMedicationList = await doseLoggingService.GetMedicationList();
            var completeDoseMedicationList = rawCompleteDoseMedicationList == null
                ? null
                : rawCompleteDoseMedicationList.OrderBy(o => o.TranslateName()).ToList();

            // Compare the medicationList to the Preferred medication Ids to build the options
            preferredMedications = await appPreferencesService.GetPreferredMedications();
            if (preferredMedications == null)
            {
                preferredMedications = new List<string>();
            }

            //the items are the same;
            if (completeDoseMedicationList != null && completeDoseMedicationList.Count != preferredMedications.Count)
            {
                // List of medications that are NOT in the _user selected medication id list
                availableMedicationList = completeDoseMedicationList
                    .Where(x => !preferredMedications.Contains(x.Id) && x.IsActive()).ToList();
            }

            return availableMedicationList;
        }
    }
}
