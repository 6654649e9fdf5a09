/*
 * Supplies fixed analytics event names, payload keys and one timestamp pattern as public string
 * constants, grouped by screen or feature through plain comments that have no effect on the
 * values. Because they are const, each value is copied into calling code when that code compiles,
 * so a changed value reaches a caller only after the caller is rebuilt. The class holds no state
 * or methods. Two naming styles coexist: spaced "Area - Action" text and single joined words. An
 * identifier's wording often differs from its value's, so analytics data has to be searched by
 * value.
 */
namespace LANBEREX.Docstore.Models.Analytics
{
    /// <summary>
    /// Event names are sent exactly as these strings; changing a value starts a new event series in
    /// analytics and splits it from past data.
    /// </summary>
    public class AnalyticsEvents
    {
        // date/time standard for all analytics events/actions
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Launch and background events mark the start and end of a session.
        /// </summary>
        public const string ApplicationLaunch = "App Launched";
        /// <summary>
        /// Pairs with ApplicationLaunch; both values start "App ", so that prefix returns the pair.
        /// </summary>
        public const string ApplicationBackground = "App Backgrounded";
        /// <summary>
        /// Start and End use lowercase "start"/"end" while the Length value starts "Sync Length",
        /// so a case-sensitive match on one prefix misses the other.
        /// </summary>
        public const string UserLookupSyncStart = "Sync start - user lookup";
        public const string UserLookupSyncEnd = "Sync end - user lookup";
        /// <summary>
        /// The Start/End/Length triples go together: Length holds the time between the matching
        /// Start and End.
        /// </summary>
        public const string UserLookupSyncLength = "Sync Length - user lookup";
        /// <summary>
        /// Uses the joined-word style instead of its spaced neighbours, like
        /// NetworkSwitchedDuringSlimSync further down.
        /// </summary>
        public const string NetworkSwitchedDuringUserLookup = "NetworkSwitchedDuringUserLookup";
        public const string AppSettingContentViewed = "App setting content viewed";    
        public const string AppRegionNotSupported = "App selected region not supported";
        /// <summary>
        /// Both values share "Terms of Service - ", a spelling the legal-document group near the
        /// end does not use.
        /// </summary>
        public const string TermsOfService = "Terms of Service - Acceptance";
        public const string TermsOfServiceUpdatePrompt = "Terms of Service - Update Prompt";
        
        //Content
        public const string SaveContent = "Content - Save Article";
        /// <summary>
        /// The value is spelled this way on purpose, since it matches the event name already
        /// recorded; correcting it would start a new series.
        /// </summary>
        public const string RemoveSavedContent = "Content - Remove Artcle";

        // History
        public const string ShowDeleteBgConfirmation = "BG Log - Show Delete Confirmation";
        /// <summary>
        /// Each history log follows one pattern: a Show…Confirmation, then either Confirm Delete or
        /// Confirm Cancel Delete. The insulin constants carry "Dosing Log" in their values, not
        /// "Insulin".
        /// </summary>
        public const string ConfirmedDeleteBg = "BG Log - Confirm Delete";
        public const string ConfirmedCancelDeleteBg = "BG Log - Confirm Cancel Delete";
        public const string ShowDeleteInsulinConfirmation = "Dosing Log - Show Delete Confirmation";
        public const string ConfirmedDeleteInsulin = "Dosing Log - Confirm Delete";
        public const string ConfirmedCancelDeleteInsulin = "Dosing Log - Confirm Cancel Delete";
        public const string ShowDeleteStepsConfirmation = "Steps Log - Show Delete Confirmation";
        public const string ConfirmedDeleteSteps = "Steps Log - Confirm Delete";
        public const string ConfirmedCancelDeleteSteps = "Steps Log - Confirm Cancel Delete";

        // analytics of MyData Screens
        public const string PageViewDetailMyData = "My Data - View Detail Page";
        /// <summary>
        /// This value and PageViewDetailMyData both start "My Data - View", so that prefix matches
        /// both page views.
        /// </summary>
        public const string PageViewMyData = "My Data - View Page";
        public const string DateRangeChangeMyData = "My Data - Change Timeframe";
        public const string LogDataMyData = "My Data - Log Data";
        /// <summary>
        /// LogVoiceData sits among the My Data events, but its value has no "My Data - " prefix.
        /// </summary>
        public const string LogVoiceData = "Log Voice Data";
        public const string ShareReport = "My Data - Share Report";
        /// <summary>
        /// Each CSV value is the plain value plus " - CSV", e.g. "My Data - Share Report" becomes
        /// "My Data - Share Report - CSV", so a prefix match takes in both formats.
        /// </summary>
        public const string ShareReportCsv = "My Data - Share Report - CSV";
        public const string SaveReport = "My Data - Save Report";
        public const string SaveReportCsv = "My Data - Save Report - CSV";

        public const string DataGoToDevicesAndApps = "My Data - Go to Devices and Apps";
        public const string DataAddMedication = "My Data - Add Medication";
        /// <summary>
        /// The customize pair differs only in Add and Remove after "My Data - Customize ".
        /// </summary>
        public const string DataCustomizeAddEntry = "My Data - Customize Add Entry";
        public const string DataCustomizeRemoveEntry = "My Data - Customize Remove Entry";

        public const string InjectionZoneInfo = "Injection Zone Info Button";
        /// <summary>
        /// The success and failure values both begin "QR-UPC Code Scan", so that prefix counts both
        /// outcomes.
        /// </summary>
        public const string QRCodeScanned = "QR-UPC Code Scanned";
        public const string QRCodeScanFailed = "QR-UPC Code Scan - Failed";

        // Chat Screens
        public const string SettingsChangeProfile = "Profile - Modify Profile Response";
        /// <summary>
        /// These bookmark values differ from SaveContent and RemoveSavedContent, so saves from chat
        /// and from content are recorded under separate names.
        /// </summary>
        public const string ChatBookmarkArticle = "Chat - Save Content Article";
        public const string ChatBookmarkOffArticle = "Chat - Removed Save Content Article";
        public const string AMARespondedMessage = "AMA - Response to Submitted Question";

        // Overlays
        public const string QuizChoice = "Overlay Workflow - Choice";
        /// <summary>
        /// The quiz-named constants both have values starting "Overlay Workflow - ", which is the
        /// text to search for.
        /// </summary>
        public const string QuizClose = "Overlay Workflow - Close";

        // Devices AND Apps
        public const string DevicesAndAppsConnectBgDevice = "Devices and Apps - Connect Device (BG)";

        // Auth
        public const string AuthOpenLogin = "Auth - Open Login";
        /// <summary>
        /// The three open-screen values differ only in the last word: Login, Signup or Reset.
        /// </summary>
        public const string AuthOpenSignup = "Auth - Open Signup";
        public const string AuthOpenReset = "Auth - Open Reset";
        public const string AuthLoginEmailDomain = "Auth - Login With Email Domain";
        public const string AuthResendEmailVerification = "Auth - Resend Email Verification";

        /// <summary>
        /// The alert values begin "Auth Alert - ", not "Auth - ", so a prefix match on "Auth - "
        /// leaves them out.
        /// </summary>
        public const string AuthAlertView = "Auth Alert - View";
        public const string AuthAlertResendEmailVerification = "Auth Alert - Resend Email Verification";
        public const string AuthAlertCancel = "Auth Alert - Cancel";
        public const string AuthLogout = "Auth - Logout";

        // Sync
        public const string SyncInProgressDisplayed = "SyncInProgressDisplayed";
        public const string SyncInProgressRemoved = "SyncInProgressRemoved";
        /// <summary>
        /// Reports how long the in-progress indicator stayed on screen, measured between Displayed
        /// and Removed.
        /// </summary>
        public const string SyncInProgressDisplayedLength = "SyncInProgressDisplayedLength";
        /// <summary>
        /// Placed under the sync heading, yet its value begins "Auth - ". PreferencesEmailOptIn
        /// uses the same "Email Opt-in" ending from the preferences side.
        /// </summary>
        public const string AuthLoginEmailOptIn = "Auth - Email Opt-in";

        // Email Opt In
        public const string PreferencesEmailOptIn = "Preferences - Email Opt-in";

        // Slim sync
        public const string SlimSyncStart = "SlimSyncStart";
        /// <summary>
        /// SlimSyncCompleted is a value separate from SlimSyncEnd, and the whole slim-sync group
        /// uses the joined-word style.
        /// </summary>
        public const string SlimSyncEnd = "SlimSyncEnd";
        public const string SlimSyncLength = "SlimSyncLength";
        public const string NetworkSwitchedDuringSlimSync = "NetworkSwitchedDuringSlimSync";
        public const string SlimSyncCompleted = "SlimSyncCompleted";


        // HealthKit(HK)
        public const string HealthKitPermissionDialogDisplayed = "Apple Health - Displayed";
        /// <summary>
        /// The HealthKit identifiers do not match the wording of their values, so look these events
        /// up by value.
        /// </summary>
        public const string HealthKitDeviceAppsConnected = "Apple Health - Connected in ThirdParty Apps";
        public const string HealthKitInDeviceAppsRemoved = "Apple Health - Connection Removed from ThirdParty Apps";

        // Integration devices and app
        public const string IntegrationDevicesAndAppSyncNow = "Integration - Manual Sync";
        /// <summary>
        /// The value is only "Integration - Disconnected", shorter than the identifier suggests.
        /// </summary>
        public const string IntegrationDeviceStatusPairDisconnected = "Integration - Disconnected";
        
        // Goals
        public const string GoalRelatedArticles = "Goals - Related Articles";
        /// <summary>
        /// The navigate values share "Goals - Navigate to ", ending in Article, Goal or Chat.
        /// </summary>
        public const string GoalNavigateArticle = "Goals - Navigate to Article";
        public const string GoalNavigate = "Goals - Navigate to Goal";
        public const string GoalNavigateChat = "Goals - Navigate to Chat";
        public const string GoalCompletion = "Goals - Completion";

        // Google Fit (GF)
        public const string GoogleFitPermissionDialogDisplayed = "GoogleFit - Displayed";
        /// <summary>
        /// Unlike the HealthKit values, these have no "ThirdParty Apps" wording: they read
        /// Displayed, Connected and Disconnection.
        /// </summary>
        public const string GoogleFitDeviceAppsConnected = "GoogleFit - Connected";
        /// <summary>
        /// Note the trailing space in the value; it belongs to the event name.
        /// </summary>
        public const string GoogleFitInDeviceAppsRemoved= "GoogleFit - Disconnection ";

        // Reminders
        public const string ReminderOpened = "Reminder Opened";
        /// <summary>
        /// Each reminder event from Opened to Dismissed is "Reminder " plus a past-tense verb. The
        /// six action keys below reuse the same verbs after "Time ".
        /// </summary>
        public const string ReminderCreated = "Reminder Created";
        public const string ReminderEnabled = "Reminder Enabled";
        public const string ReminderDisabled = "Reminder Disabled";
        public const string ReminderDeleted = "Reminder Deleted";
        public const string ReminderDismissed = "Reminder Dismissed";
        /// <summary>
        /// These "...String" values are property keys inside an event's payload, not event names.
        /// </summary>
        public const string ReminderOpenedActionString = "Time Opened";
        public const string ReminderCreatedActionString = "Time Created";
        public const string ReminderCreatedDaysOfTheWeekString = "Days of the week";
        public const string ReminderCreatedTimesOfDayString = "Times of the day";
        public const string ReminderEnabledActionString = "Time Enabled";
        public const string ReminderDisabledActionString = "Time Disabled";
        public const string ReminderDeletedActionString = "Time Deleted";
        public const string ReminderDismissedActionString = "Time Dismissed";
        /// <summary>
        /// These two notification keys are plain words without "Time", unlike the action keys
        /// above.
        /// </summary>
        public const string ReminderNotificationMessageString = "Reminder Message";
        public const string ReminderNotificationSentString = "Reminder Sent";

        // Free-form event recorded from Backend
        public const string LearnExpandTopicPlan = "Learn - Expand Topic Plan";
        /// <summary>
        /// Both Learn values start "Learn - ", so one prefix covers them.
        /// </summary>
        public const string LearnViewRecommendation = "Learn - View Recommendation";

        /// <summary>
        /// The mixed-case "SubOnBoarding" is part of each value; any other casing is a different
        /// string.
        /// </summary>
        public const string SubOnBoardingClicked = "SubOnBoarding - Clicked";
        public const string SubOnBoardingExpanded = "SubOnBoarding - Tray expanded";
        //Sampling
        public const string CanadaSamplingSobComplete = "CanadaSamplingSobComplete";


        // INSIGHT
        public const string InsightDisplay = "Insight - Displayed";
        /// <summary>
        /// "Insight - " as a prefix matches this value and InsightDisplay but not
        /// GenericInsightClicked, which starts with "Generic ".
        /// </summary>
        public const string InsightClicked = "Insight - Clicked";
        public const string GenericInsightClicked = "Generic Insight - Clicked";

        // PROMO
        public const string PromoClicked = "Promo - Clicked";

        // Reminders
        public const string RemindersToolClicked = "Reminders tool on ralrenor home - Clicked";

        /// <summary>
        /// These values end " on ralrenor home - Clicked", as RemindersToolClicked and
        /// ProgramToolClicked do, so that suffix finds all four.
        /// </summary>
        public const string FindCDEClicked = "Find a CDE on ralrenor home - Clicked";
        public const string FAQClicked = "FAQ on ralrenor home - Clicked";

        public const string EmailPreferencesClicked = "Email Preferences - Clicked";
        /// <summary>
        /// Both email-preference values start "Email Preferences", so that prefix counts both
        /// clicks.
        /// </summary>
        public const string EmailPreferencesURLClicked = "Email Preferences URL - Clicked";

        // FOOD
        public const string FoodSwapCategoryExpanded = "Food Swap - Category Expanded";
        public const string LogAndTrackedClicked = "Log and Track - Clicked";
        public const string EditPencil = "Edit Pencil - Clicked";

        // PROMO
        public const string DeepLinkClicked = "Deep Link - Clicked";
        /// <summary>
        /// Both site-rotation values start "Site Rotation", but only the promo one ends in " -
        /// Clicked".
        /// </summary>
        public const string SiteRotationPromo = "Site Rotation Home Promo - Clicked";
        public const string SiteRotationLogged = "Site Rotation - Logged";
        public const string InsulinLogged = "Insulin Logged - Logged";

        //Program
        public const string ProgramJoined = "Joined Program - Scanned QR Code";
        /// <summary>
        /// The only program value without a " - " separator.
        /// </summary>
        public const string ProgramCompleted = "Program Completed";
        public const string ProgramJoinedReminderCreated = "Joined Program - Reminder Created";
        public const string ProgramToolClicked = "Program tool on ralrenor home - Clicked";
        public const string ProgramHomeViewTopicClicked = "View topic on program home - Clicked";
        /// <summary>
        /// Values clicked on the program home end " on program home - Clicked", and the two
        /// topic-page values end " on program topic page - Clicked".
        /// </summary>
        public const string ProgramHomeViewCurriculumClicked = "View curriculum on program home - Clicked";
        public const string ProgramHomeCreateReportClicked = "Create report on program home - Clicked";
        public const string ProgramTopicPageGoToProgramHomeClicked = "Go to program home on program topic page - Clicked";
        public const string ProgramTopicGoToNextTopicClicked = "Go to next topic on program topic page - Clicked";

        // BG Range
        public const string BGRangeSet = "BG Range - Initial Set";
        /// <summary>
        /// Both range values share "BG Range - ", ending Initial Set or Update.
        /// </summary>
        public const string BGRangeUpdate = "BG Range - Update";

        // Legal Docs
        public const string LegalDocAlert = "Legal Documents Alert Displayed";
        /// <summary>
        /// These use "Terms And Conditions" with a capital "And", while ViewTnC below uses "Terms
        /// and Conditions". They are different strings.
        /// </summary>
        public const string TermsAlert = "Terms And Conditions Alert Displayed";
        public const string PrivacyAlert = "Privacy Notice Alert Displayed";
        public const string PrivacyViewed = "Privacy Notice Document Viewed";
        public const string TermsViewed = "Terms And Conditions Document Viewed";
        public const string LegalDocsViewed = "Legal Documents Viewed";

        // Pre-Login
        public const string WelcomePageView = "Welcome Page - View";
        public const string GettingStartedClicked = "Getting Started on Welcome Page - Clicked";
        /// <summary>
        /// Account creation and login each have a Successful and a Cancelled value of the form "...
        /// - Successful" / "... - Cancelled".
        /// </summary>
        public const string CreateAccountSuccessful = "Create Account - Successful";
        public const string CreateAccountCancelled = "Create Account - Cancelled";
        public const string LoginSuccessful = "Login - Successful";
        public const string LoginCancelled = "Login - Cancelled";
        public const string ViewTnC = "Terms and Conditions - View";
        public const string ViewPrivacyNotice = "Privacy Notice - View";
        public const string LegalDocsAgreed = "Agreed on Legal Docs - Clicked";
        public const string RegionSelectionPageView = "Region Selection Page - View";
        /// <summary>
        /// Both region-selection values begin "Region Selection Page - ".
        /// </summary>
        public const string RegionSelectionPageRegionSelected = "Region Selection Page - Region Selected";
        /// <summary>
        /// Listed under pre-login, but the value begins "Auth - ", so a prefix match groups it with
        /// auth values such as AuthLogout.
        /// </summary>
        public const string AuthFailure = "Auth - Failure";
    }
}
