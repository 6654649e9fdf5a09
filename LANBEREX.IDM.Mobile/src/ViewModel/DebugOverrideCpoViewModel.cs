/*
 * Backs a debug settings page where a user picks which content ids go into a locally stored
 * override copy of their ContentPool document. A built-in list of content entries is merged with
 * the ids already in that stored pool, grouped by content type and exposed as ContentIds, with
 * pooled entries marked selected. Tapping an entry either removes its id from the stored pool, or
 * looks it up in ContentService and adds it; the file is then rewritten, an alert is shown and the
 * list is resynced. GetFakeCPODocument is the one reader of the override file and seeds it from
 * the repository on first use. A second command flips the persisted flag that turns the override
 * on or off.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Utils;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using System;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Holds its state in instance fields that are refreshed on every page appearance and after
    /// every add or remove, so the view only ever binds to ContentIds, IsDisabled and the two
    /// commands.
    /// </summary>
    public class DebugOverrideCpoViewModel : BaseSettingsViewModel
    {
        #region Ctors

        /// <summary>
        /// Commands are built once here and routed to the private handlers, so the view never calls
        /// the handlers directly.
        /// </summary>
        public DebugOverrideCpoViewModel()
        {
            // The command parameter is the tapped Content entry; the handler removes it from the
            // pool if it is selected and adds it otherwise.
            AddContenToCPODocumentCommand = new ExclusiveRelayCommand<Content>(AddContentToCPODocument);
            // The bool parameter is the new switch position and is passed straight through to the
            // handler that persists it.
            EnabledCommand = new ExclusiveRelayCommand<bool>(EnabledOverrideDocument);
        }

        #endregion

        #region Constants

        /// <summary>
        /// Name of the internal storage file that holds the serialized override ContentPool; every
        /// read and write of the override goes through this one name.
        /// </summary>
        public const string FakeCPOPostfileName = "fakeCPO";

        #endregion

        #region Fields

        /// <summary>
        /// Cached on the first GetFakeCPODocument call and reused afterwards; only its Id is used,
        /// to build the repository id of the ContentPool.
        /// </summary>
        private IdmUser user;
        /// <summary>
        /// Parsed once from the embedded JSON and then reused; because contentpool is assigned this
        /// same list, entries that SyncContent appends stay in it across later syncs.
        /// </summary>
        private List<Content> embededContent;
        /// <summary>
        /// Working list that SyncContent merges into and groups for display; after InitContentIds
        /// it is the same instance as embededContent.
        /// </summary>
        private List<Content> contentpool;
        /// <summary>
        /// Backing field for ContentIds; AddContentToCPODocument edits the items of this collection
        /// in place.
        /// </summary>
        private ObservableCollection<GroupedContent> _contentIds;
        /// <summary>
        /// Inverse of the persisted override flag, kept so the view can bind to a disabled state
        /// directly.
        /// </summary>
        private bool _isDisabled;

        #endregion

        #region Properties

        /// <summary>
        /// Command invoked when users chooses to add a new content to CPO document Override
        /// </summary>
        /// <value>Add Command</value>
        public ExclusiveRelayCommand<Content> AddContenToCPODocumentCommand { get; set; }

        /// <summary>
        /// Command invoked when user toggles the switch of the debug override functionality
        /// </summary>
        /// <value>The switch toggle command.</value>
        public ExclusiveRelayCommand<bool> EnabledCommand { get; set; }

        /// <summary>
        /// The ContentId collection 
        /// </summary>
        /// <value>The content identifiers.</value>
        public ObservableCollection<GroupedContent> ContentIds
        {
            // Returns the current grouped list, which may be null until the first sync completes.
            get { return _contentIds; }
            // The setter does not compare old and new values, so assigning the same instance still
            // raises a change notification; AddContentToCPODocument relies on this.
            set
            {
                // The whole grouped collection is swapped at once, so bindings refresh from one
                // notification instead of per-item changes.
                _contentIds = value;
                // Raised on every assignment, including re-assigning the current instance.
                RaisePropertyChanged(nameof(ContentIds));
            }
        }


        /// <summary>
        /// Enabled/Disabled state of the debug override overall
        /// </summary>
        /// <value>The switch toggle</value>
        public bool IsDisabled
        {
            // Reads the cached value; the persisted flag is only consulted in OnPageAppearing.
            get
            {
                return _isDisabled;
            }
            // Written from OnPageAppearing and from EnabledOverrideDocument, always as the
            // negation of the enabled state.
            set
            {
                // Stored before the notification so listeners read the new value.
                _isDisabled = value;
                // Notifies the view so the switch and any dependent controls update.
                RaisePropertyChanged(nameof(IsDisabled));
            }
        }

        /// <summary>
        /// Resolved from the IoC registry on each access rather than stored, so this class keeps no
        /// reference to the defaults service.
        /// </summary>
        private IUserDefaults userDefaults => IoCRegistry.Locate<IUserDefaults>();

        #endregion

        #region Overrides

        /// <summary>
        /// Called when the page should be refreshed
        /// </summary>
        public override void OnPageAppearing()
        {
            // The stored flag means enabled, the view property means disabled, hence the negation;
            // e.g. a stored true gives IsDisabled false.
            IsDisabled = !userDefaults.IsOverrideCpoEnabled;
            // The returned Task is not awaited, so base.OnPageAppearing runs while the sync is
            // still waiting on GetFakeCPODocument, and ContentIds is replaced once the sync
            // finishes.
            SyncContent();
            // Called after the state above has been set and the sync started.
            base.OnPageAppearing();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the embeded collection of content
        /// </summary>
        private void InitContentIds()
        {
            // Starts from an empty list; both branches below replace it with the cached or freshly
            // parsed list.
            contentpool = new List<Content>();
            // After the first call the parsed list is reused, so parsing happens at most once per
            // view model instance.
            if (embededContent != null)
            {
                // Reuses the same list instance, so entries that earlier syncs added remain part
                // of the pool.
                contentpool = embededContent;
                // Skips the parse below because the cached list already exists.
                return;
            }
            // Embedded JSON array of content entries, each with an id, a content type and tags;
            // the content type is what SyncContent groups on.
            var jsonContent =
                @"[{
			""innerContentItems"": [],
			""ContentId"": ""55aCKYWjAkcg6ceiKQsioy"",
			""Name"": null,
			""ContentClusterId"": ""flavor_savoryfood_glutenfreefood_lowsodiumfood_meatfood_nutfreeingr_fishingr_lemoningr_lentilsingr_salmoningr_spinachprep_onepot"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""recipe"",
			""Tags"": [""food_meat"", ""food_lowsodium"", ""prep_onepot"", ""food_glutenfree"", ""flavor_savory"", ""ingr_lentils"", ""ingr_lemon"", ""food_nutfree"", ""ingr_spinach"", ""ingr_salmon"", ""ingr_fish""],
			""Distance"": -73.0000458,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841543+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""58y3OX1fZYiCcUGs0gGy8Y"",
			""Name"": null,
			""ContentClusterId"": ""flavor_savoryfood_glutenfreefood_lowsodiumfood_meatfood_nutfreeingr_beefingr_bellpepperingr_broccoliingr_brownriceprep_saute"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""recipe"",
			""Tags"": [""ingr_bellpepper"", ""food_meat"", ""food_lowsodium"", ""ingr_brownrice"", ""ingr_beef"", ""food_glutenfree"", ""flavor_savory"", ""ingr_broccoli"", ""food_nutfree"", ""prep_saute""],
			""Distance"": -74.6,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841479+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""QCKOwvssMu6kiSuAiASA4"",
			""Name"": null,
			""ContentClusterId"": ""flavor_savoryfood_glutenfreefood_lowsodiumfood_meatfood_nutfreeingr_broccoliingr_chickeningr_lemonprep_grill"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""recipe"",
			""Tags"": [""food_meat"", ""food_lowsodium"", ""ingr_chicken"", ""food_glutenfree"", ""flavor_savory"", ""ingr_broccoli"", ""ingr_lemon"", ""food_nutfree"", ""prep_grill""],
			""Distance"": -76.2,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841408+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""7C8QK6Somcqyuwi8qQmamo"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""medications"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841329+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""1vtf9kBbCgii8MqiSCk40M"",
			""Name"": null,
			""ContentClusterId"": ""diabetes_type2plan_1shotplan_noshotplan_pills"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""medications"",
			""Tags"": [""plan_1shot"", ""plan_noshot"", ""plan_pills"", ""diabetes_type2""],
			""Distance"": -23.799984,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.184124+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""23xpzj7VjaYACCMKGMeSkM"",
			""Name"": null,
			""ContentClusterId"": ""plan_dietplan_noshotplan_pills"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""medications"",
			""Tags"": [""plan_diet"", ""plan_noshot"", ""plan_pills""],
			""Distance"": -25.3999882,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841172+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""4Iw24qPR8Auic6C2qsSyaK"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""exercise-activity"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841095+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""6wr6TTGtd6Y0kAYu2ScM6A"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""exercise-activity"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.184103+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""5Tdi78E2jewwqi68q20SGw"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""exercise-activity"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.184096+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""3ZuU3z9c0GjKRwd6zSAYa6"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""food-nutrition"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840882+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""2btWqFGCokSWUymwqcGI0S"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""food-nutrition"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840815+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""O7eA3DC90WMAIGSs6mWaK"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""food-nutrition"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840744+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""1OWzVGyyOUomCMwoAOq6Eg"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tip"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840645+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""jIW82rjJcIUmWCQAcYcw2"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tip"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840574+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""6wMEFFejV620gkCsIM6sYy"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tip"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840506+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""2tMXYW5sEc6OoyU6q6IS62"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tip"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840442+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""3VJXA6oy4UMkOwocoOQuKU"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tip"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840374+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""6bDtshLnHiqIQEYUawyEmM"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""problem-solving"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840293+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""106jtIUyHYsK8YUA4yAIGm"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""problem-solving"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840227+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""53T9PMJHH2F5nlRHnBQewU"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""problem-solving"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1840155+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""3t281ZGmIsMDRMbOfDt2Du"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tracking-labs"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839893+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""510TV31mtq4aOA8G4M6i8Q"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tracking-labs"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.183983+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""5lhOlzEI6sEqeiCKciyMKi"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""tracking-labs"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839763+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""64nhmPwWqWQIqKqOc4qq8m"",
			""Name"": null,
			""ContentClusterId"": ""diabetes_type2"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""emotional-health"",
			""Tags"": [""diabetes_type2""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839685+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""1RJN7YdyQE0moqeKE8YyKC"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""emotional-health"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 15,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839617+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""49RGVSPulOmIIiyy44EeSc"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": ""2019-06-06T15:17:59.410776+00:00"",
			""StartLaunchCount"": null,
			""ContentType"": ""emotional-health"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 7,
			""TriggeredBy"": ""mUGz0p0G5ikAssKiqy2A0"",
			""isChildContent"": false,
			""TriggeredByContentType"": ""emotional-health"",
			""Timestamp"": ""2019-06-06T11:18:00.0841089+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""3EVhWJo6AE8w0wKQaiQqq2"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""risk-reduction"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839441+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""5w2COimIVOQmyiK40siwyE"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""risk-reduction"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839373+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""22J8iQalVmeOkwaokSWYyk"",
			""Name"": null,
			""ContentClusterId"": ""all"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""risk-reduction"",
			""Tags"": [""ALL""],
			""Distance"": 1.60000014,
			""InstanceId"": 9,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1839233+00:00"",
			""MinimumAppVersion"": ""1.10""
		}, {
			""innerContentItems"": [],
			""ContentId"": ""4pPQxttzqMA2oiom24EGyK"",
			""Name"": null,
			""ContentClusterId"": ""notags"",
			""Expiration"": ""2019-06-07T07:55:32.6865778+00:00"",
			""StartDate"": ""2019-05-31T11:55:32.686578+00:00"",
			""StartLaunchCount"": null,
			""ContentType"": ""followUp"",
			""Tags"": [],
			""Distance"": 0.0,
			""InstanceId"": 1,
			""TriggeredBy"": ""2o82bna7gUCuwYkIKCwAEU"",
			""isChildContent"": false,
			""TriggeredByContentType"": ""recipe"",
			""Timestamp"": ""2019-05-31T07:55:32.6976489+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""36h9a1XzC0SgEy22s4gYwu"",
			""Name"": null,
			""ContentClusterId"": null,
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""quiz"",
			""Tags"": [],
			""Distance"": 25.0,
			""InstanceId"": 1,
			""TriggeredBy"": null,
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-05-31T07:56:25.6743914+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""3losSTARk44Q8AE20wu66i"",
			""Name"": null,
			""ContentClusterId"": ""flavor_savoryfood_glutenfreefood_lowfatfood_lowsodiumfood_nutfreefood_vegetarianingr_caulifloweringr_cheeseingr_dairyingr_pastaingr_peasprep_bake"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""recipe"",
			""Tags"": [""ingr_dairy"", ""ingr_peas"", ""food_lowsodium"", ""ingr_cheese"", ""food_lowfat"", ""food_glutenfree"", ""flavor_savory"", ""prep_bake"", ""food_nutfree"", ""food_vegetarian"", ""ingr_cauliflower"", ""ingr_pasta""],
			""Distance"": -71.40005,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841609+00:00"",
			""MinimumAppVersion"": null
		}, {
			""innerContentItems"": [],
			""ContentId"": ""1zPP8fc4Ti4u6s64442MsI"",
			""Name"": null,
			""ContentClusterId"": ""flavor_savoryfood_glutenfreefood_lowfatfood_lowsodiumfood_meatfood_nutfreeingr_bellpepperingr_brownriceingr_grainingr_onioningr_porkprep_grill"",
			""Expiration"": null,
			""StartDate"": null,
			""StartLaunchCount"": null,
			""ContentType"": ""recipe"",
			""Tags"": [""ingr_bellpepper"", ""food_meat"", ""ingr_onion"", ""food_lowsodium"", ""ingr_brownrice"", ""food_lowfat"", ""ingr_grain"", ""food_glutenfree"", ""flavor_savory"", ""ingr_pork"", ""food_nutfree"", ""prep_grill""],
			""Distance"": -71.3999939,
			""InstanceId"": 8,
			""TriggeredBy"": ""[\""999.2.0\""]"",
			""isChildContent"": false,
			""TriggeredByContentType"": null,
			""Timestamp"": ""2019-06-06T11:15:39.1841679+00:00"",
			""MinimumAppVersion"": null
		}]";
            // Deserializes into the nested Content type, whose IsSelected is absent from the JSON
            // and so starts false; the result is cached and becomes the working list in one
            // assignment.
            embededContent = contentpool = JsonConvert.DeserializeObject<List<Content>>(jsonContent);
        }

        /// <summary>
        /// Syncs the content to the local Content Pool in insure that the ContentIds are not stale.
        /// </summary>
        private async Task SyncContent()
        {
            // Loaded before the list is reset so the stored pool, or the repository copy on first
            // use, drives which entries are selected.
            var fakeContent = await GetFakeCPODocument();

            // With no document, the grouping below works on the embedded list and whatever
            // earlier syncs added to it.
            //syncs existing content
            InitContentIds();

            // A null document leaves selection flags as earlier syncs or taps set them and adds
            // nothing.
            if (fakeContent != null)
            {

                //adds new content
                foreach (var item in fakeContent.Pool)
                {
                    // Matches on ContentId with case-sensitive string equality, so ids that differ
                    // only in letter case count as different entries.
                    var savedItem = contentpool.FirstOrDefault(x => x.ContentId.Equals(item.ContentId));

                    // Example: a pool with ids A, already in the embedded list, and Z, not in it,
                    // sets A selected and appends Z unselected; on the next sync Z is already in
                    // the shared list, so that pass marks it selected.
                    if (savedItem == null)
                    {
                        // Only Name, ContentType and ContentId are copied from the pool item,
                        // which is enough to group the entry and to send it back through the add
                        // or remove commands.
                        contentpool.Add(new Content
                        {
                            Name = item.Name,
                            ContentType = item.ContentType,
                            ContentId = item.ContentId,
                            IsSelected = false
                        });
                    }
                    else
                    {
                        // This loop only ever sets flags to true; clearing a flag happens in
                        // AddContentToCPODocument when an entry is tapped.
                        savedItem.IsSelected = true;
                    }
                }
            }

            // LINQ GroupBy keeps groups in the order their ContentType first appears in the list,
            // and items keep their list order inside each group.
            var groupedContentPool =
                from x in contentpool
                group x by x.ContentType
                into contentPoolGroup
                select new GroupedContent(contentPoolGroup.Key, false, contentPoolGroup.ToList());

            // Built as a new collection rather than changing the existing one, so the view rebinds
            // once through the ContentIds setter.
            var dataGroups = new ObservableCollection<GroupedContent>(groupedContentPool);

            // Replacing the property here means any in-place flag changes made by
            // AddContentToCPODocument are superseded by this fresh grouping.
            ContentIds = dataGroups;

            //This resets the feature flag state (User Defaults) so that the Content Pool is refetched when it is accessed
            // So that we properly get the updated Content Pool if an override occurred
            ContentSelectorService.Reset();
        }


        /// <summary>
        /// Runs as async void, so a caller returns at the first await and does not observe
        /// completion or exceptions; the view refresh comes from the SyncContent call at the end.
        /// </summary>
        private async void FindAndAddContent(string contentId)
        {
            // An empty id skips the lookup and shows no alert, but the list is still resynced.
            if (!string.IsNullOrEmpty(contentId))
            {
                // The lookup is made as an ArticleDoc, and a null result means the id is unknown
                // and leads to the not-found alert.
                var content = await ContentService.FindContentById<ArticleDoc>(contentId);
                // Only content that was found is written to the pool, so the stored override never
                // gains an id that ContentService cannot resolve.
                if (content != null)
                {
                    // The content type is read from the JSON form of the document under the
                    // contentType key rather than from a typed property.
                    var contentDict = content.ToJsonDictionary();

                    // Re-read from storage right before the edit so the change applies to the
                    // latest saved copy of the pool.
                    var fakeContent = await GetFakeCPODocument();
                    // Adds a pool item with just the id and type, stamped with the current UTC
                    // time as its modification time.
                    fakeContent.AddItemToPool(new ContentItem
                    {
                        ContentId = contentId,
                        ContentType = contentDict["contentType"].ToString()
                    }, new ModificationInfo
                    {
                        ModificationTime = DateTimeOffset.UtcNow
                    });

                    // The whole pool is serialized and overwrites the file, which
                    // GetFakeCPODocument reads on every later call.
                    await InternalStorageService.WriteASCIIAsync(FakeCPOPostfileName, JsonConvert.SerializeObject(fakeContent));

                    // Confirms the add only after the file write has completed.
                    await notificationService.AlertAsync(AppResources.DebugContentAddedHeader, AppResources.DebugContentAddedMessage,
                        AppResources.Ok);
                }
                else
                {
                    // Shown when the id is not empty but ContentService returned nothing; the
                    // stored pool is left unchanged.
                    await notificationService.AlertAsync(AppResources.DebugContentNotFoundHeader, AppResources.DebugContentNotFoundMessage, AppResources.Ok);

                }
            }

            // Runs on every path, so the list reflects storage even after an empty id or a failed
            // lookup.
            await SyncContent();
        }

        /// <summary>
        /// Mirror of FindAndAddContent: also async void, and it also ends with a resync whatever
        /// happens before.
        /// </summary>
        private async void RemoveContent(string contentId)
        {
            // An empty id skips storage and alerts and only resyncs.
            if (!string.IsNullOrEmpty(contentId))
            {
                // The current stored pool is loaded so the removal works on the latest saved copy.
                var fakeContent = await GetFakeCPODocument();
                // An id not present in the stored pool leaves storage untouched and shows no
                // alert.
                var item = fakeContent.Pool.FirstOrDefault(x => x.ContentId.Equals(contentId));

                // Only a matched item leads to a write, so an unmatched id never rewrites the
                // file.
                if (item != null)
                {
                    // The removal is stamped with the current UTC time, the same way additions
                    // are.
                    await fakeContent.RemoveItemFromPool(item.ContentId, new ModificationInfo { ModificationTime = DateTimeOffset.UtcNow }, null, null);

                    // Persists the pool without the removed item so the next read no longer
                    // contains it.
                    await InternalStorageService.WriteASCIIAsync(FakeCPOPostfileName, JsonConvert.SerializeObject(fakeContent));

                    // Confirms the removal only after the file has been rewritten.
                    await notificationService.AlertAsync(AppResources.DebugContentRemovedHeader, AppResources.DebugContentRemovedMessage,
                        AppResources.Ok);
                }
            }

            // Rebuilds the grouped list from storage once the removal has finished.
            await SyncContent();
        }

        /// <summary>
        /// Keeps the view state and the persisted flag in step; the flag is read again on the next
        /// page appearance.
        /// </summary>
        private void EnabledOverrideDocument(bool isEnable)
        {
            // Example: turning the switch on passes true, which sets IsDisabled to false.
            IsDisabled = !isEnable;
            // Persisted immediately, so the choice survives leaving the page.
            userDefaults.IsOverrideCpoEnabled = isEnable;
        }

        /// <summary>
        /// Chooses remove or add from the entry's current IsSelected value and then updates the
        /// flags shown in the list straight away.
        /// </summary>
        private void AddContentToCPODocument(Content content)
        {
            // Ids that are null, empty or only whitespace are ignored, with no storage call and no
            // flag change.
            if (string.IsNullOrWhiteSpace(content.ContentId))
            {
                return;
            }

            // A selected entry is already in the stored pool, so tapping it removes the entry; an
            // unselected one is looked up and added.
            if (content.IsSelected)
            {
                // Returns at the first await inside RemoveContent, so the loop below runs before
                // storage is updated.
                RemoveContent(content.ContentId);
            }
            else
            {
                // Returns at the first await inside FindAndAddContent; if the lookup later fails,
                // the resync at the end of that method resets the flag shown here.
                FindAndAddContent(content.ContentId);
            }

            // Flags are flipped right away, without waiting for the storage work started above;
            // e.g. an unselected entry shows as selected as soon as it is tapped.
            foreach (var groupedContent in _contentIds)
            {
                // Every group is scanned because matching is by id, not by which group the tapped
                // entry came from.
                foreach (var contentItem in groupedContent.Contents)
                {
                    // Same case-sensitive id comparison as the one used in SyncContent.
                    if (content.ContentId.Equals(contentItem.ContentId))
                    {
                        // The entry's flag is set to the opposite of the tapped entry's selected
                        // state.
                        contentItem.IsSelected = !content.IsSelected;
                    }
                }
            }

            // Reassigning the same instance raises ContentIds change so the view re-reads the
            // flags edited in place above.
            ContentIds = _contentIds;
        }

        /// <summary>
        /// The stored file takes precedence. The repository document is only fetched when the file
        /// read returns null or empty, and it is then written to the file, so all later calls edit
        /// the local copy. If the repository returns null, nothing is written, so a later call
        /// fetches the repository document again.
        /// </summary>
        private async Task<ContentPool> GetFakeCPODocument()
        {
            // The user document is fetched once per view model instance and then reused for the
            // repository id.
            if (user == null)
            {
                // Awaited before any storage access because the repository fallback below needs
                // the user's Id.
                user = await UserProfileService.GetUserDoc();
            }
            // A missing or empty file yields a null or empty result, which sends control to the
            // repository fallback.
            var result = await InternalStorageService.ReadASCIIAsync(FakeCPOPostfileName);

            // Assigned by one of the two branches below; it stays null when neither storage nor
            // the repository has a document.
            ContentPool doc;

            // Both null and the empty string count as no stored override.
            if (string.IsNullOrEmpty(result))
            {

                // The repository id is derived from the user's Id by ContentPool.CreateId.
                doc = await RepoService.GetAsync<ContentPool>(ContentPool.CreateId(user.Id));

                // A null repository result is returned as is and not cached, so the next call
                // repeats this fetch.
                if (doc != null)
                {
                    // Seeding the file here makes every later call read and edit the local copy
                    // instead of the repository.
                    await InternalStorageService.WriteASCIIAsync(FakeCPOPostfileName, JsonConvert.SerializeObject(doc));
                }
            }
            else
            {
                // The stored JSON is the same ContentPool shape that the add, remove and seed
                // paths serialize.
                doc = JsonConvert.DeserializeObject<ContentPool>(result);
            }

            // May be null; SyncContent checks for that before using the pool.
            return doc;
        }

        #endregion

        #region Internal Types

        /// <summary>
        /// Content that will used to populate the ContentPool override pool
        /// </summary>
        public class Content : ContentItem
        {
            /// <summary>
            /// Whether the content should be included in the ContentPool
            /// </summary>
            /// <value>If <c>true</c>, include the content in the ContentPool</value>
            public bool IsSelected { get; set; }

            /// <summary>
            /// Used by the object initializer in SyncContent and when deserializing the embedded
            /// list into this type.
            /// </summary>
            public Content()
            {
            }
        }

        /// <summary>
        /// One group per ContentType, holding the entries built in SyncContent and exposing a name
        /// for group headers.
        /// </summary>
        public class GroupedContent : ObservableCollection<Content>
        {
            /// <summary>
            /// Gets the name of the group, which should be the ContentType.
            /// </summary>
            /// <value>The name of the group.</value>
            public string GroupName { get; private set; }

            /// <summary>
            /// Gets a combination group name plus the count of items in the group
            /// </summary>
            /// <value>The group name with count.</value>
            public string GroupNameWithCount => $"{GroupName}-{Contents.Count()}";

            /// <summary>
            /// Gets all content items.
            /// </summary>
            /// <value>The content.</value>
            public IEnumerable<Content> Contents => Items;

            /// <summary>
            /// The isExpanded argument is accepted but not stored.
            /// </summary>
            public GroupedContent(string groupName, bool isExpanded, IEnumerable<Content> items)
            {
                // Set from the grouping key, so a null ContentType produces a group with a null
                // name; GroupNameWithCount builds its text from this, e.g. "tip" with 5 entries
                // gives "tip-5".
                GroupName = groupName;
                // Entries go straight into the underlying Items list, which adds them without
                // raising collection change events.
                foreach (Content item in items)
                    Items.Add(item);
            }
        }
        #endregion
    }
}
