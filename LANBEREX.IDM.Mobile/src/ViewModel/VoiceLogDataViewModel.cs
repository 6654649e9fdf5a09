/*
 * Drives a voice-based data logging screen: the user picks a log type (blood glucose, steps or a
 * medication), speaks, and the recognized text is turned into a logged value with a date.
 * Microphone control and level come from a MicrophoneViewModel, and recognized text comes back
 * through OnVoiceComplete. That text goes to the cognitive service, and the first number and any
 * date are pulled from its intents and entities. Each accepted value is added to LogProperties,
 * and SaveData hands the whole list to the base class in one call. Several flags (IsListening,
 * IsProcessingVoiceCommand, HasValues, HasError, IsDone) drive the bound UI, and CanCancel is
 * derived from them.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using LANBEREX.Common.Mobile.Core;
    using LANBEREX.Common.Mobile.Core.Services;
    using LANBEREX.Docstore.Fhir;
    using LANBEREX.IDM.Mobile.Enums;
    using LANBEREX.IDM.Mobile.Model.Cognitive;
    using LANBEREX.IDM.Mobile.Resources;
    using LANBEREX.IDM.Mobile.Resources.Bundles;
    using LANBEREX.IDM.Mobile.Services.Cognitive;
    using LANBEREX.IDM.Mobile.Services.Data;
    using LANBEREX.IDM.Mobile.Services.DoseCapture;
    using LANBEREX.IDM.Mobile.Utils;
    using LANBEREX.IDM.Mobile.Utils.MVVMLight;
    using LANBEREX.IDM.Mobile.ViewModel.Chat;
    using Newtonsoft.Json.Linq;
    using Xamarin.Forms;

    /// <summary>
    /// Extends LogDataViewModel, so the services, the logging helpers and availability flags such
    /// as IsBGLoggingAvailable and IsInsulinLogEnabled come from the base class.
    /// </summary>
    public class VoiceLogDataViewModel : LogDataViewModel
    {
        /// <summary>
        /// Created once in the constructor and kept for the life of the view model; its
        /// PropertyChanged event is forwarded so RMS bindings refresh.
        /// </summary>
        private MicrophoneViewModel MicModel;

        /// <summary>
        /// Created lazily on the first StartVoiceLogging call and reused on later calls, so the
        /// microphone always gets the same callback instance pointing at OnVoiceComplete.
        /// </summary>
        private VoiceCompleteDelegate VoiceCompleteDelegate;

        private readonly ISpeechToTextService SpeechToTextService;

        private bool _showSpinner;

        private bool _hasValues;

        private bool _isListening;

        private bool _isProcessingVoiceCommand;

        private List<DataLogProperties> _availableLogProperties;

        private DataLogProperties _selectedLogProperties;

        private bool _hasError;

        private bool _isDone;

        private DataLogProperties _lastLoggedProperties;

        private string _errorText;

        /// <summary>
        /// Microphone level read straight from MicModel; change notifications come from
        /// MicModel_PropertyChanged, not from a setter here.
        /// </summary>
        public double RMS
        {
            get
            {
                return MicModel.RMS;
            }
        }

        public bool ShowSpinner
        {
            get
            {
                return _showSpinner;
            }
            set
            {
                _showSpinner = value;
                RaisePropertyChanged(nameof(ShowSpinner));
            }
        }

        /// <summary>
        /// Bound maximum input lengths; GetLogMaxLength rewrites the blood glucose and insulin
        /// values from each recognized value, while the steps length keeps its default.
        /// </summary>
        public int MaxBGUnitLength
        {
            get
            {
                return _maxBGUnitLength;
            }
            set
            {
                _maxBGUnitLength = value;
                RaisePropertyChanged(nameof(MaxBGUnitLength));
            }
        }

        public int MaxInsulinUnitLength
        {
            get
            {
                return _maxInsulinUnitLength;
            }
            set
            {
                _maxInsulinUnitLength = value;
                RaisePropertyChanged(nameof(MaxInsulinUnitLength));
            }
        }

        public int MaxStepUnitLength
        {
            get
            {
                return _maxStepUnitLength;
            }
            set
            {
                _maxStepUnitLength = value;
                RaisePropertyChanged(nameof(MaxStepUnitLength));
            }
        }

        /// <summary>
        /// Starts true and is cleared after the first authorized permission callback, so the
        /// auto-start in that callback can run at most once per instance.
        /// </summary>
        private bool IsPermissionProvided = true;

        /// <summary>
        /// Defaults for the three max-length properties: 4 for blood glucose, 3 for insulin and 5
        /// for steps. GetLogMaxLength resets blood glucose to 4 and insulin to 3 before applying a
        /// new length.
        /// </summary>
        private int _maxBGUnitLength = 4;

        private int _maxInsulinUnitLength = 3;

        private int _maxStepUnitLength = 5;

        /// <summary>
        /// Read from preferences on every get, so a changed preference shows up the next time the
        /// list is built in OnNavigationStarted.
        /// </summary>
        public UnitOfMeasure PrefferedUnit
        {
            get { return AppPreferencesService.GetPreferredBgUnit(); }
        }

        #region Commands

        public ExclusiveRelayCommand GoToManualLogginCommand { get; private set; }

        public ExclusiveRelayCommand<DataLogProperties> StartVoiceLoggingCommand { get; private set; }

        public ExclusiveRelayCommand StopListeningCommand { get; private set; }

        public ExclusiveRelayCommand DoneLoggingCommand { get; private set; }

        public ExclusiveAsyncCommand SaveCommand { get; private set; }

        public ExclusiveRelayCommand BackToVoiceCommand { get; private set; }

        #endregion Commands

        #region VM Constructor

        /// <summary>
        /// Wires each command to its private handler, and wraps SaveCommand so the async SaveData
        /// can be awaited by the exclusive command.
        /// </summary>
        public VoiceLogDataViewModel(IDoseLoggingService doseLoggingService,
            IPersonalDataService personalDataService,
            ICognitiveService cognitiveService,
            IActivityService activityService,
            ISpeechToTextService speechToTextService)
            : base(doseLoggingService, personalDataService, cognitiveService, activityService)
        {
            MicModel = new MicrophoneViewModel();

            GoToManualLogginCommand = new ExclusiveRelayCommand(GoToManualLogging);
            StartVoiceLoggingCommand = new ExclusiveRelayCommand<DataLogProperties>(StartVoiceLogging);
            StopListeningCommand = new ExclusiveRelayCommand(StopListening);
            DoneLoggingCommand = new ExclusiveRelayCommand(DoneLogging);
            SaveCommand = new ExclusiveAsyncCommand(_ => this.SaveData());
            BackToVoiceCommand = new ExclusiveRelayCommand(BackToVoice);

            // Forwards microphone level changes so views bound to RMS update while the user
            // speaks.
            MicModel.PropertyChanged += MicModel_PropertyChanged;
            this.SpeechToTextService = speechToTextService;
        }

        /// <summary>
        /// Only the RMS change is re-raised; other MicModel property changes are ignored by this
        /// view model.
        /// </summary>
        private void MicModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RMS))
            {
                RaisePropertyChanged(nameof(RMS));
            }
        }

        /// <summary>
        /// Handles the speech permission result. On the first authorized callback with exactly one
        /// available log type it starts listening for that type right away, the same auto-start
        /// OnNavigationStarted does when permission is already in place.
        /// </summary>
        private void SpeechToTextService_OnPermissionCallback(object sender, AuthorizationStatus e)
        {
            if (e == AuthorizationStatus.Authorized)
            {
                if (IsPermissionProvided)
                {
                    if (this.AvailableLogProperties?.Count == 1)
                    {
                        StartVoiceLogging(this.AvailableLogProperties[0]);
                    }
                }
                // Cleared on any authorized callback, even when the list did not have exactly one
                // entry, so later authorized callbacks never auto-start.
                IsPermissionProvided = false;
            }
        }

        #endregion VM Constructor

        #region Conversation methods - Animation properties

        /// <summary>
        /// Resets all conversation state on each navigation, builds the list of loggable types and,
        /// when only one type is offered, starts listening at once.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Subscribed before the permission request so the callback that request triggers is
            // not missed.
            SpeechToTextService.OnPermissionCallback += SpeechToTextService_OnPermissionCallback;
            // Asks for microphone permission first; the result arrives through
            // SpeechToTextService_OnPermissionCallback.
            MicModel.RequestPermissionCommand.Execute(null);
            CanCancel = true;
            IsListening = false;
            IsProcessingVoiceCommand = false;
            HasValues = false;
            IsDone = false;
            HasError = false;
            SelectedLogProperties = null;
            LogProperties?.Clear();
            LastLoggedProperties = null;
            // Built in a fixed order, blood glucose first and then steps, so with both enabled the
            // count is 2 and nothing auto-starts. Medications are not added here.
            var availableLogProps = new List<DataLogProperties>();
            if (IsBGLoggingAvailable)
            {
                availableLogProps.Add(new DataLogProperties
                {
                    Type = LogDataType.BLOOD_GLUCOSE,
                    DisplayName = AppResources.VoiceDataLoggingBloodGlucose,
                    UOM = PrefferedUnit.ToString()
                });
            }

            // Steps are offered only when both the steps feature and the user's steps setting are
            // on.
            if (this.IsStepsAvailable && AreStepsEnabled)
            {
                availableLogProps.Add(new DataLogProperties
                {
                    Type = LogDataType.STEPS,
                    DisplayName = AppResources.Steps,
                    UOM = AppResources.StepsUnit
                });
            }
            
            this.AvailableLogProperties = availableLogProps;
            // With exactly one option there is nothing to choose, so listening starts without user
            // input; StartVoiceLogging ignores the call if it is already listening.
            if (this.AvailableLogProperties.Count == 1)
            {
                StartVoiceLogging(this.AvailableLogProperties[0]);
            }

        }

        /// <summary>
        /// Adds one INSULIN entry per preferred medication to the given list and then publishes it
        /// as AvailableLogProperties. Returns at once, leaving the list unpublished, when insulin
        /// logging is disabled.
        /// </summary>
        public void PopulateMedications(List<DataLogProperties> availableLogProps)
        {
            if (!this.IsInsulinLogEnabled)
            {
                return;
            }
            // Two chained continuations: preferred medication ids first, then the full medication
            // list, which is filtered by those ids.
            AppPreferencesService.GetPreferredMedications().ContinueWith(task =>
            {
                if (task == null)
                {
                    return;
                }

                if (task.Exception != null)
                {
                    // Get All meds Error
                    LogError("Error getting user's preferred medication list", task.Exception);
                    // When the preferences lookup fails, the list is still published without
                    // medications, so the non-insulin options stay usable.
                    this.AvailableLogProperties = availableLogProps;
                    return;
                }
                List<string> preferredMedIds = task.Result;
                // The full list supplies the display names; preferredMedIds only says which
                // entries to keep.
                doseLoggingService.GetMedicationList().ContinueWith(task1 =>
                {
                    if (task1 == null)
                    {
                        return;
                    }

                    if (task1.Exception != null)
                    {
                        LogError("Unable to get full medication list", task1.Exception);
                        this.AvailableLogProperties = availableLogProps;
                        return;
                    }
                    var meds = task1.Result;
                    if (meds != null)
                    {
                        // Matching is by Id only; preferred ids that have no entry in the full
                        // list are dropped without notice.
                        var preferredMeds = meds.Where(x => preferredMedIds.Contains(x.Id)).ToList();
                        preferredMeds = preferredMeds.OrderBy(o => o.TranslateName()).ToList();
                        foreach (var med in preferredMeds)
                        {
                            availableLogProps.Add(new DataLogProperties
                            {
                                Type = LogDataType.INSULIN,
                                DisplayName = med.TranslateName(),
                                Id = med.Id,
                                UOM = AppResources.LogDataInsulinUnit
                            });
                        }
                    }
                    // Assigning the property raises its change event, so the view picks up the
                    // medication entries added to the list passed in.
                    this.AvailableLogProperties = availableLogProps;
                });
            });
        }

        /// <summary>
        /// Removes the manual LogDataViewModel page from the navigation stack whenever this page
        /// appears, so back navigation does not return to it.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            this.navigationService.RemovePage<LogDataViewModel>();
        }

        #region Data Binding Properties

        /// <summary>
        /// Setting HasValues, IsListening or IsProcessingVoiceCommand also raises CanCancel,
        /// because the CanCancel getter reads all three.
        /// </summary>
        public bool HasValues
        {
            get
            {
                return _hasValues;
            }
            set
            {
                _hasValues = value;
                RaisePropertyChanged(nameof(HasValues));
                RaisePropertyChanged(nameof(CanCancel));
            }
        }

        public bool IsListening
        {
            get
            {
                return _isListening;
            }
            set
            {
                _isListening = value;
                RaisePropertyChanged(nameof(IsListening));
                RaisePropertyChanged(nameof(CanCancel));
            }
        }

        public bool IsProcessingVoiceCommand
        {
            get
            {
                return _isProcessingVoiceCommand;
            }
            set
            {
                _isProcessingVoiceCommand = value;
                RaisePropertyChanged(nameof(IsProcessingVoiceCommand));
                RaisePropertyChanged(nameof(CanCancel));
            }
        }

        private bool _canCancel = true;

        /// <summary>
        /// The setter only stores the flag. The getter also requires that no listening, no
        /// processing and no recorded values are in progress, so setting true has no visible effect
        /// while any of those holds.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // Example: after one value is logged, HasValues is true, so CanCancel reads false
                // even if _canCancel were true.
                return this._canCancel && !this.IsListening && !this.IsProcessingVoiceCommand && !this.HasValues;
            }
            set
            {
                this._canCancel = value;
                RaisePropertyChanged(nameof(CanCancel));
            }
        }

        public List<DataLogProperties> AvailableLogProperties
        {
            get
            {
                return _availableLogProperties;
            }
            set
            {
                _availableLogProperties = value;
                RaisePropertyChanged(nameof(AvailableLogProperties));
            }
        }

        public DataLogProperties SelectedLogProperties
        {
            get
            {
                return _selectedLogProperties;
            }
            set
            {
                _selectedLogProperties = value;
                this.RaisePropertyChanged(nameof(SelectedLogProperties));
            }
        }

        public bool HasError
        {
            get
            {
                return _hasError;
            }
            set
            {
                _hasError = value;
                this.RaisePropertyChanged(nameof(HasError));
            }
        }

        public bool IsDone
        {
            get
            {
                return _isDone;
            }
            set
            {
                _isDone = value;
                this.RaisePropertyChanged(nameof(IsDone));
            }
        }

        /// <summary>
        /// Accumulates accepted entries across several voice inputs. It is created on the first
        /// accepted value, cleared in OnNavigationStarted, and passed as a whole to SaveData.
        /// </summary>
        public List<DataLogProperties> LogProperties { get; set; }

        public DataLogProperties LastLoggedProperties
        {
            get
            {
                return _lastLoggedProperties;
            }
            set
            {
                _lastLoggedProperties = value;
                this.RaisePropertyChanged(nameof(LastLoggedProperties));
            }
        }

        // UI bound Text
        public string CancelButtonText
        {
            get { return AppResources.CancelLbl; }
        }

        public string DoneButtonText
        {
            get { return AppResources.DoneText; }
        }

        public string SaveButtonText
        {
            get { return AppResources.SaveText; }
        }

        public string NoValueHeaderText
        {
            get { return AppResources.InitialVoiceLogHeader; }
        }

        public string ImListeingText
        {
            get { return AppResources.VoiceDataLoggingImListening; }
        }

        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                _errorText = value;
                this.RaisePropertyChanged(nameof(ErrorText));
            }
        }

        public string NoInternetMessageText
        {
            get { return AppResources.VoiceDataNoInternetMessage; }
        }

        #endregion Data Binding Properties

        #endregion Conversation methods - Animation properties

        #region Command Impls

        /// <summary>
        /// Opens the manual logging page; OnPageAppearing removes that page from the stack when
        /// this page comes back.
        /// </summary>
        private void GoToManualLogging()
        {
            navigationService.NavigateTo<LogDataViewModel>(null);
        }

        /// <summary>
        /// Starts a voice capture for the chosen log type. SelectedLogProperties holds that type
        /// until OnVoiceComplete copies it into the new entry.
        /// </summary>
        private void StartVoiceLogging(DataLogProperties logProperties)
        {
            // Guards against a second capture while one is running, such as a tap arriving during
            // the auto-start.
            if (this.IsListening)
            {
                return;
            }
            this.IsListening = true;
            this.HasError = false;
            this.SelectedLogProperties = logProperties;
            // Cached so repeated captures pass the same delegate instance to the microphone.
            if (VoiceCompleteDelegate == null)
            {
                VoiceCompleteDelegate = new VoiceCompleteDelegate(OnVoiceComplete);
            }
            MicModel.StartVoiceCommand.Execute(VoiceCompleteDelegate);
            // Authorization is checked after the start command is executed. When it is not
            // granted, the listening flag is rolled back and HasError is set, but ErrorText is
            // left unchanged.
            if (SpeechToTextService.GetAuthorizationStatus() != AuthorizationStatus.Authorized)
            {
                this.IsListening = false;
                this.HasError = true;
            }
        }

        /// <summary>
        /// Receives the recognized text. An empty result ends listening and clears the selection.
        /// Any other result is normalized, sent to the cognitive service, and parsed into at most
        /// one new LogProperties entry with a value and a date.
        /// </summary>
        protected void OnVoiceComplete(string result)
        {
            if (!string.IsNullOrEmpty(result))
            {
                // Each separator is handled once, at its first occurrence, and only when it sits
                // between two digits. Example: "5, 6" becomes "5,6" and later "5.6"; "hello, 5" is
                // left unchanged.
                var charsToRemove = new List<string>() { ", ", ". " };
                foreach (var c in charsToRemove)
                {
                    if (result.Contains(c))
                    {
                        var resultChars = result.ToCharArray();
                        var indexOf = result.IndexOf(c);
                        if (indexOf > 0 && indexOf + c.Length < result.Length)
                        {
                            if (Char.IsDigit(resultChars[indexOf - 1]) && Char.IsDigit(resultChars[indexOf + c.Length]))
                            {
                                // Keeps the punctuation character and drops only the following
                                // space: prefix up to and including the comma or dot, then the
                                // rest after the space.
                                result = result.Substring(0, indexOf + 1) + result.Substring(indexOf + 2);
                            }
                        }                        
                    }
                }
                // Moves the UI from listening to processing; the spinner stays until the cognitive
                // service call completes.
                this.IsProcessingVoiceCommand = true;
                this.IsListening = false;
                ShowSpinner = true;
                // Every outcome of the call, success, failure or no intent, first clears the
                // spinner and processing flags so the UI leaves the busy state.
                cognitiveService.GetIntentsAndEntities(result).ContinueWith((task => {
                    try {
                        ShowSpinner = false;
                        this.IsProcessingVoiceCommand = false;
                        this.IsListening = false;
                        if (task != null)
                        {
                            if (task.Exception == null)
                            {
                                var recommendation = task.Result;
                                var topIntent = recommendation?.Intents?.FirstOrDefault();
                                if (recommendation == null || topIntent == null)
                                {
                                    this.HasError = true;
                                    this.ErrorText = AppResources.VoiceDataLoggingError;
                                }
                                else
                                {
                                    string value = null;
                                    var date = DateTimeOffset.Now;
                                    // When composite entities are present, only they are searched
                                    // for the value, and the plain entity list is not used for the
                                    // number.
                                    if (recommendation.CompositeEntities != null)
                                    {
                                        for (int i = 0; i < recommendation.CompositeEntities.Count(); i++)
                                        {
                                            // Matching composites supply their first
                                            // builtin.number child; the break leaves only the
                                            // inner loop, so with several matching composites the
                                            // last one wins.
                                            if (recommendation.CompositeEntities.ElementAt(i).ParentType == "BGReading" || recommendation.CompositeEntities.ElementAt(i).ParentType == "genericReading")
                                            {
                                                var composite = recommendation.CompositeEntities.ElementAt(i);
                                                for (int j = 0; j < composite.Children.Count(); j++)
                                                {
                                                    if (composite.Children.ElementAt(j).Type == "builtin.number")
                                                    {
                                                        value = composite.Children.ElementAt(j).Value;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Takes the first builtin.number entity only, and the
                                        // break ends the search there.
                                        if (recommendation?.Entities != null)
                                        {
                                            foreach (var entity in recommendation?.Entities)
                                            {
                                                if (entity.Type == "builtin.number")
                                                {
                                                    // It doesn't take the resolution americanized so we have to do this manually. Also we only want an exact number result.
                                                    // Otherwise things like one and a half will get parsed as one causing a possible overdose
                                                    if (entity.Resolution != null && entity.Resolution.Value != null && !entity.Name.Contains(".") && !entity.Name.Contains(","))
                                                    {
                                                        value = entity.Resolution.Value;
                                                    }
                                                    else
                                                    {
                                                        value = entity.Name;
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Normalizes a comma decimal to a dot before parsing. Example:
                                    // "5,6" becomes "5.6".
                                    if (value != null && value.Contains(","))
                                    {
                                        value = value.Replace(",", ".");
                                    }
                                    if (value != null)
                                    {
                                        float valuef;
                                        // A failed parse leaves valuef at 0, so both an unparsable
                                        // value and a literal zero or negative number go to the
                                        // resource lookup below.
                                        float.TryParse(value, out valuef);
                                        if (valuef <= 0)
                                        {
                                            // Looks up a resource keyed by the recognized text.
                                            // Unless that text parses to a positive number, the
                                            // value is set to null and the error branch below
                                            // runs.
                                            value = Resources.BundleResourceManager.Translate("VoiceDataLogging." + value);
                                            float.TryParse(value, out valuef);
                                            if (valuef <= 0)
                                            {
                                                value = null;
                                            }
                                        }

                                    }
                                    // Date defaults to now; any datetime entities found below
                                    // replace it.
                                    if (value != null)
                                    {
                                        try
                                        {
                                            foreach (var entity in recommendation.Entities)
                                            {
                                                // Date ranges are skipped. Each other datetime
                                                // entity with a nonzero EndIndex overwrites date, so
                                                // the last one in the list is the one used.
                                                if (entity.Type.Contains("builtin.datetimeV2") && !entity.Type.Contains("builtin.datetimeV2.daterange"))
                                                {
                                                    // EndIndex is where the date string ends in the string. We only want one.
                                                    if (entity.EndIndex != 0)
                                                    {
                                                        // Only the first resolution value is read, and its
                                                        // "value" token is the date string parsed below.
                                                        JObject jdate = entity.Resolution.Values[0] as JObject;
                                                        if (jdate != null)
                                                        {
                                                            var strDate = jdate.SelectToken("value").ToString();
                                                            // When TryParse fails, date keeps its earlier value. The
                                                            // FormatException is caught below, and that earlier date
                                                            // is used for the entry.
                                                            DateTimeOffset parsedDate;
                                                            // A string that does not parse raises
                                                            // FormatException, which leaves the loop and keeps
                                                            // the date from before it; other exceptions go to
                                                            // the outer catch instead.
                                                            if (!DateTimeOffset.TryParse(strDate, out parsedDate))
                                                            {
                                                                throw new FormatException("Could not parse datetime " + strDate);
                                                            }
                                                            date = parsedDate;
                                                        }
                                                        else
                                                        {
                                                            Logging.Error("Error getting time object from luis", (Exception)null);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (FormatException e)
                                        {
                                            Logging.LogExceptionAndUploadToRaygun("Date Time Parse error", e);
                                        }

                                        // A fresh copy of the selected type's fields, so the entry
                                        // does not share an object with AvailableLogProperties.
                                        var props = new DataLogProperties
                                        {
                                            Type = this.SelectedLogProperties.Type,
                                            Id = this.SelectedLogProperties.Id,
                                            DisplayName = this.SelectedLogProperties.DisplayName,
                                            UOM = this.SelectedLogProperties.UOM
                                        };
                                        // Turns the dot-normalized string into the current
                                        // culture's decimal format, then parses it into a double
                                        // whose culture-formatted text becomes the stored Value.
                                        var culture = Localize.GetCurrentCultureInfo();
                                        value = value.TranslateDotSeperatedDecimalString(culture);
                                        double myValue;
                                        value.TryGetCultureSpecificDecimalSeparator(out myValue, culture);
                                        props.Value = myValue.ToString();
                                        props.DateTime = date;
                                        // Runs before validation, so the input length limits
                                        // follow the latest recognized value even when that value
                                        // is rejected as a duplicate.
                                        GetLogMaxLength(props, culture);

                                        // Only blood glucose entries can be rejected here; a
                                        // rejected entry is not added, and HasError and ErrorText
                                        // already describe the duplicate.
                                        if (IsLoggedEntryValid(props))
                                        {
                                            if (LogProperties == null)
                                            {
                                                LogProperties = new List<DataLogProperties>();
                                            }
                                            LogProperties.Add(props);

                                            this.HasValues = true;
                                            this.LastLoggedProperties = props;
                                            // Clears the stored flag, so CanCancel stays false
                                            // after the first value until OnNavigationStarted sets
                                            // it back to true.
                                            this.CanCancel = false;
                                        }
                                    }
                                    else
                                    {
                                        this.HasError = true;
                                        this.ErrorText = AppResources.VoiceDataLoggingError;
                                    }
                                }
                            }
                            else
                            {
                                // A failed service call is only logged; HasError and ErrorText are
                                // not set on this path.
                                LogError("Error reaching the congitive service", task.Exception);
                            }
                        }
                        // Clears the selection after each processed result, so the next value
                        // needs a new StartVoiceLogging call with a type.
                        this.SelectedLogProperties = null;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions other than the date FormatException end up here. They are
                        // only logged, and the selection-clearing step above is skipped.
                        Logging.Error("Error parsing luis response", ex);
                    }
                }));
            }
            else
            {
                // Cancelled or no voice input
                this.IsListening = false;
                // Clearing the selection means the next capture needs a log type passed again.
                this.SelectedLogProperties = null;

            }

        }

        /// <summary>
        /// Sets the blood glucose or insulin max input length from the digits of props.Value.
        /// Values with four or more integer digits keep the type's default.
        /// </summary>
        private void GetLogMaxLength(DataLogProperties props, CultureInfo culture)
        {
            try
            {
                char decSep;
                // Returns without changes unless the culture's decimal separator is a single
                // character.
                if (!char.TryParse(props.Value.DecimalSeparator(culture), out decSep))
                {
                    return;
                }

                // Example with '.': "5.6" splits into "5" and "6", so intLength is 1 and newLength
                // is 4; "120" gives one part of length 3, so newLength is 3.
                var strValue = props.Value.Split(decSep);
                var valueLength = strValue.Length;
                var intLength = 0;
                var decLength = 0;
                int newLength = 0;
                if (valueLength > 1)
                {
                    intLength = strValue[0].Length;
                    decLength = strValue[1].Length;
                    // Allows for the integer digits plus three more characters. Example: "12.5"
                    // gives 2 + 3 = 5; with no integer digits, or four or more, it falls back to
                    // 3.
                    newLength = intLength > 0 && intLength < 4 ? intLength + 3 : 3;
                }
                else if (valueLength == 1 && strValue[0].Length < 4)
                {
                    // A whole number shorter than four digits keeps its own length, and an empty
                    // part gives 3. Four or more digits leave newLength at 0, so the type's
                    // default applies.
                    newLength = strValue[0].Length > 0 ? strValue[0].Length : 3;
                }

                // Each case resets to its default before applying newLength, so a previous value's
                // length does not carry over when newLength is 0.
                switch (props.Type)
                {
                    case LogDataType.BLOOD_GLUCOSE:
                        this.MaxBGUnitLength = 4;
                        if (newLength != 0)
                        {
                            this.MaxBGUnitLength = newLength;
                        }
                        break;
                    case LogDataType.INSULIN:
                        this.MaxInsulinUnitLength = 3;
                        if (newLength != 0)
                        {
                            this.MaxInsulinUnitLength = newLength;
                        }
                        break;
                    // Steps keep their max length of 5, whatever value was recognized.
                    case LogDataType.STEPS:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception is logged and leaves the lengths as they were when it was thrown.
                errorHandler.LogError(this, "Error updating the max length of units in voice log page", null);
            }
        }

        /// <summary>
        /// Ends the microphone capture; the recognized text arrives later through OnVoiceComplete.
        /// </summary>
        private void StopListening()
        {
            MicModel.StopVoiceCommand.Execute(null);
        }

        /// <summary>
        /// DoneLogging and BackToVoice flip IsDone in opposite directions and both clear HasError,
        /// so no error carries over when the user moves between the two states.
        /// </summary>
        private void DoneLogging()
        {
            this.IsDone = true;
            this.HasError = false;
        }

        private void BackToVoice()
        {
            this.IsDone = false;
            this.HasError = false;

        }

        /// <summary>
        /// Awaits the base class logging of every accumulated entry before Done runs, so Done never
        /// runs ahead of the save.
        /// </summary>
        private async Task SaveData()
        {
            await LogDataProperties(this.LogProperties, "Log Voice Data");
            Done();
        }

        #endregion Command Impls

        #region Helpers

        /// <summary>
        /// Blocks a second blood glucose entry whose date, hour and minute match one already in
        /// LogProperties. Other types, or an empty history, always pass.
        /// </summary>
        private bool IsLoggedEntryValid(DataLogProperties props)
        {
            // The type check uses SelectedLogProperties, which OnVoiceComplete copied into props,
            // so it matches props.Type.
            if (this.LogProperties != null && this.SelectedLogProperties != null &&
                this.SelectedLogProperties.Type == LogDataType.BLOOD_GLUCOSE)
            {
                var currentDate = props.DateTime;
                foreach (var addedProperties in this.LogProperties)
                {
                    if (addedProperties.Type == LogDataType.BLOOD_GLUCOSE)
                    {
                        // Seconds are ignored. Example: an existing entry at 08:15:05 and a new
                        // one at 08:15:40 on the same day are duplicates, while one at 08:16:00 is
                        // not.
                        this.HasError = addedProperties.DateTime.Date == currentDate.Date &&
                                        addedProperties.DateTime.Hour == currentDate.Hour &&
                                        addedProperties.DateTime.Minute == currentDate.Minute;
                        if (this.HasError)
                        {
                            this.ErrorText = string.Format(AppResources.VoiceDataLoggingDuplicateBG,
                                BundleResourceManager.TranslateDate(currentDate.Date), BundleResourceManager.TranslateTime(currentDate));
                            break;
                        }
                    }
                }

                // HasError is reassigned for each earlier blood glucose entry checked, so a stale
                // error from an earlier input is cleared when no duplicate is found.
                return !this.HasError;
            }

            // Non-glucose entries return true without touching HasError or ErrorText.
            return true;
        }

        #endregion Helpers
    }
}
