/*
 * Backs a profile settings page. It loads profile questions from the setting service into grouped
 * rows, tracks which rows are expanded, saves answers, and holds a nickname edit until the page
 * goes away. OnNavigationStarted records a valid deeplink "section" parameter, and OnPageAppearing
 * opens that section after loading by passing its mapped title to QuestionSelected.
 * SelectedQuestion is the shared expansion state: OnPageAppearing creates it, QuestionSelected
 * toggles it, UpdateAnswer reads it when rebuilding, and OnPageDisappearing sets it to null, so
 * QuestionSelected needs OnPageAppearing to have run first. Each refresh rebuilds ProfileSource
 * from a new GetProfileList call, putting the formatted target glucose range in place of that
 * question's answer and leaving out the A1C question when IsA1CLevelAvailable is false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.ViewModel.BGRange;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class ProfileInfoViewModel : BaseSettingsViewModel
    {
        readonly ISettingService _settingService;
        /// <summary>
        /// Set by UpdateNickName and cleared after each load in OnPageAppearing; OnPageDisappearing
        /// saves the nickname only when this is true.
        /// </summary>
        bool HasUpdatedNickname;

        /// <summary>
        /// Keyed by question text (GroupedProfileQuestion.Question and ProfileQuestion.Header);
        /// true means the row is expanded and shows its choices.
        /// </summary>
        public Dictionary<string, bool> SelectedQuestion { get; set; }
        public string Title { get; set; }
        public string NickNameText { get; set; }
        public string CountryTitle { get; set; }
        
        string _nickName;
        public string NickName
        {
            get { return _nickName; }
            set
            {
                _nickName = value;
                RaisePropertyChanged(nameof(NickName));
            }
        }

        bool _canUpdateNickName;
        public bool CanUpdateNickName
        {
            get { return _canUpdateNickName; }
            set
            {
                _canUpdateNickName = value;
                RaisePropertyChanged(nameof(CanUpdateNickName));
            }
        }

        /// <summary>
        /// Static, so the stored value is shared by every instance of this view model.
        /// </summary>
        static string _countryValue;
        public string CountryValue
        {
            get { return _countryValue; }
            set { Set(ref _countryValue, value); }
        }
        
        ObservableCollection<GroupedProfileQuestion> _profileSource;
        public ObservableCollection<GroupedProfileQuestion> ProfileSource
        {
            get { return _profileSource; }
            set
            {
                _profileSource = value;
                RaisePropertyChanged(nameof(ProfileSource));
            }
        }
        
        public ObservableCollection<GroupedSetting> QuizQuestions { get; set; }
                
        public ExclusiveAsyncCommand<ProfileQuestion> UpdateAnswerCommand { get; private set; }
        
        public ExclusiveAsyncCommand<string> QuestionSelectedCommand { get; private set; }
        
        public ExclusiveRelayCommand<string> UpdateNickNameCommand { get; private set; }

        public ExclusiveRelayCommand CanUpdateNickNameCommand { get; private set; }

        string initialSection;

        /// <summary>
        /// Maps deeplink section ids to question titles. The keys validate the incoming "section"
        /// parameter, and the values are passed to QuestionSelected, so they must match the
        /// question text that GetProfileList returns.
        /// </summary>
        Dictionary<string, string> _deeplinksMap = new Dictionary<string, string>
        {
            {"diabetes_status", AppResources.Onboarding2Title },
            {"treatment_plan", AppResources.Onboarding3Title },
            {"a1c_level", AppResources.Onboarding4Title },
            {"activity_level", AppResources.Onboarding5Title },
            {"food_pref", AppResources.Onboarding6Title },
            {"bg_unit", AppResources.Onboarding7Title }
        };

        /// <summary>
        /// Binds the four commands to the private handlers below; the page labels are read from
        /// resources once, here.
        /// </summary>
        public ProfileInfoViewModel(ISettingService settingService)
        {
            _settingService = settingService;
            UpdateAnswerCommand = new ExclusiveAsyncCommand<ProfileQuestion>(UpdateAnswer);
            QuestionSelectedCommand = new ExclusiveAsyncCommand<string>(QuestionSelected);
            UpdateNickNameCommand = new ExclusiveRelayCommand<string>(UpdateNickName);
            CanUpdateNickNameCommand = new ExclusiveRelayCommand(CanUpdateName);
            
            Title = AppResources.SettingsProfileTitle;
            NickNameText = AppResources.NicknameText;
            CountryTitle = AppResources.CountryText;
        }

        /// <summary>
        /// Flips nickname editing on or off; OnPageDisappearing always resets it to false.
        /// </summary>
        private void CanUpdateName()
        {
            CanUpdateNickName = !CanUpdateNickName;
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Cleared on every navigation so an earlier section is not reopened. For example,
            // {"section": "a1c_level"} stores "a1c_level", and an unknown section leaves this
            // null.
            initialSection = null;
            if (parameters != null && parameters is Dictionary<string, string> parametersDict)
            {
                if (parametersDict.ContainsKey("section") &&
                    _deeplinksMap.ContainsKey(parametersDict["section"]))
                {
                    initialSection = parametersDict["section"];
                }
            }
        }

        public override async void OnPageAppearing()
        {
            try
            {
                // A new map on every appearance, because OnPageDisappearing sets it to null.
                SelectedQuestion = new Dictionary<string, bool>();
                var profileSource = await _settingService.GetProfileList();
                if (profileSource != null)
                {
                    // The first build passes false and null choices, so every row starts
                    // collapsed.
                    ProfileSource =
                        new ObservableCollection<GroupedProfileQuestion>(profileSource.Select(x =>
                            new GroupedProfileQuestion(x.Question, x.Question == AppResources.BGTargetRange ? GetBGRange() : x.SelectedAnswer, false, null)));

                    if (ProfileSource != null)
                    {
                        foreach (var profile in ProfileSource)
                        {
                            // Registers every loaded question as collapsed, including the A1C
                            // question removed just below. QuestionSelected depends on this,
                            // because it indexes the map directly for each listed question.
                            SelectedQuestion[profile.Question] = false;
                        }

                        if (!IsA1CLevelAvailable)
                        {
                            ProfileSource.Remove(ProfileSource.FirstOrDefault(i =>
                                i.Question == AppResources.Onboarding4Title));
                        }
                    }

                    // The nickname and country are loaded only when the profile list is non-null.
                    // Clearing the flag afterwards means leaving the page without an edit saves
                    // nothing.
                    var userProfile = await UserProfileService.GetUserDoc();
                    NickName = userProfile?.NickName;
                    CountryValue = CountryDisplayName;
                    HasUpdatedNickname = false;
                }

                if (initialSection != null &&
                    _deeplinksMap.ContainsKey(initialSection))
                {
                    // The continuation logs a faulted QuestionSelected instead of rethrowing, so
                    // awaiting it finishes normally.
                    await QuestionSelected(_deeplinksMap[initialSection]).ContinueWith(task =>
                    {
                        if (task != null && task.Exception != null)
                        {
                            LogError("Error loading initial section from deeplink " + initialSection, task.Exception);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                LogError("Error handling page appearing", e);
            }
        }

        /// <summary>
        /// Applies a tapped answer and then rebuilds the rows. A question with a SelectionHandler
        /// is handed to it and not saved here; any other question is saved through the setting
        /// service. Null input is ignored.
        /// </summary>
        async Task UpdateAnswer(ProfileQuestion question)
        {
            if (question == null)
                return;

            if (question.SelectionHandler != null)
            {
                question.SelectionHandler.Invoke(question);
            }
            else
            {
                //we are handling the scenario where user can select more than one answer
                //in this case we are checking if selected value is in the disct. If it is, then we remove it.
                //if it is not present in the list then we add it.
                var tag = question.TagIds?.FirstOrDefault()?.Value;
                // The exclusive "no answer" and "no diet" tags skip the toggle and are saved as
                // they are.
                if (question.SupportMultipleAnswers &&
                    tag != "plan_noanswer" &&
                    tag != "food_nodiet" &&
                    tag != "food_noanswer")
                {
                    // Finds the row whose question text equals the tapped question's Header, for
                    // any multi-answer question.
                    var foodAllergies = ProfileSource?.FirstOrDefault(x => x.Question.Equals(question.Header));
                    var answerList = foodAllergies?.Choices.Where(x => x.IsAnswer).Select(x => x.TagIds).ToList();
                    if (answerList != null)
                    {
                        // Toggles the first tag of each currently chosen answer against
                        // question.TagIds. For example, if the tap gives {A} and the row's answers
                        // are B and A, then B is added and A is removed, which leaves {B}. Tapping
                        // a chosen answer therefore deselects it, and the other answers are kept.
                        foreach (var answer in answerList)
                        {
                            var tagId = answer?.FirstOrDefault();
                            if (tagId?.Value != "plan_noanswer"
                                && tagId?.Value != "food_nodiet"
                                && tagId?.Value != "food_noanswer")
                            {
                                if (question.TagIds.Contains(tagId))
                                {
                                    question.TagIds.Remove(tagId);
                                }
                                else
                                {
                                    question.TagIds.Add(tagId);
                                }
                            }
                        }
                    }
                }
                // Saving happens only in this branch; the refresh below runs in both.
                await _settingService.SaveProfileQuizResult(question);
            }

            try
            {
                var settings = await _settingService.GetProfileList();
                // Questions missing from SelectedQuestion default to expanded with choices, and
                // the rest keep their stored state. For example, with {"X": true, "Y": false}, X
                // is expanded, Y is collapsed with null choices, and a new question Z is expanded.
                ProfileSource = new ObservableCollection<GroupedProfileQuestion>(settings.Where(x => IsA1CLevelAvailable || x.Question != AppResources.Onboarding4Title).Select(x => new GroupedProfileQuestion(x.Question, x.Question == AppResources.BGTargetRange ? GetBGRange() : x.SelectedAnswer,
                    SelectedQuestion.ContainsKey(x.Question) ? SelectedQuestion[x.Question] : true,
                    SelectedQuestion.ContainsKey(x.Question) ? SelectedQuestion[x.Question] ? x.Choices : null : x.Choices)));

                //log tag update
                var dict = new Dictionary<string, string>()
                {
                    { "Question", question.Header },
                    { "Response", question.Detail }
                };
                // Records the question header and the new response text.
                analyticsService?.TrackEventInBackground("Profile - Modify Profile Response", dict);
            }
            catch (Exception e)
            {
                LogError("Error refreshing profile answers", e);
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();

            // Dropping the map resets expansion; the next OnPageAppearing builds a new one.
            SelectedQuestion = null;
            CanUpdateNickName = false;
            try
            {               
                if (HasUpdatedNickname)
                {
                    // The update is not awaited, so its errors are logged through the
                    // continuation. Synchronous exceptions from this block end in the empty catch
                    // below, and the page still leaves.
                    UserProfileService.UpdateNickName(NickName).ContinueWithExceptionLogging("Error updating the nickname");

                    var dict = new Dictionary<string, string>()
                            {
                                { "Question", "Nickname" },
                                { "Response", NickName }
                            };
                    analyticsService?.TrackEventInBackground("Profile - Modify Profile Response", dict);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Only records the new name locally; it is saved when the page disappears.
        /// </summary>
        void UpdateNickName(string nickName)
        {
            NickName = nickName;
            HasUpdatedNickname = true;
        }

        GroupedProfileQuestion _selectedProfileQuestion;
        public GroupedProfileQuestion SelectedProfileQuestion
        {
            get { return _selectedProfileQuestion; }
            set
            {
                _selectedProfileQuestion = value;
                RaisePropertyChanged(nameof(SelectedProfileQuestion));
            }
        }

        /// <summary>
        /// Toggles one question's expansion and rebuilds the rows. A missing key is added as
        /// expanded, true becomes false, and false becomes true.
        /// </summary>
        async Task QuestionSelected(string question)
        {
            var selectedQuestion = !SelectedQuestion.ContainsKey(question) || !SelectedQuestion[question];

            if (!SelectedQuestion.ContainsKey(question))
                SelectedQuestion.Add(question, true);
            else
                SelectedQuestion[question] = selectedQuestion;

            var settings = await _settingService.GetProfileList();
            // Indexes SelectedQuestion directly, so every question that GetProfileList returns
            // needs an entry. Collapsed rows get null choices.
            ProfileSource = new ObservableCollection<GroupedProfileQuestion>(settings.Where(x => IsA1CLevelAvailable || x.Question != AppResources.Onboarding4Title).Select(x => new GroupedProfileQuestion(x.Question, x.Question == AppResources.BGTargetRange ? GetBGRange() : x.SelectedAnswer,
                SelectedQuestion[x.Question], SelectedQuestion[x.Question] ? x.Choices : null)));
            // Only on expanding does this select the first row whose text matches, so the page can
            // bring it into view.
            if (SelectedQuestion[question])
            {
                foreach (var profile in ProfileSource)
                {
                    if (profile.Question == question)
                    {
                        SelectedProfileQuestion = profile;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Reads the preferred unit and the low and high targets, converts each target to text in
        /// that unit, and fills the resource template in the order low, high, unit.
        /// </summary>
        private string GetBGRange()
        {
            var bgUnit = AppPreferencesService.GetPreferredBgUnit();
            var bgLow = BGRangeHelper.ConvertToString(AppPreferencesService.TargetBgRangeLow(), bgUnit);
            var bgHigh = BGRangeHelper.ConvertToString(AppPreferencesService.TargetBgRangeHigh(), bgUnit);
            return string.Format(AppResources.BGTargetRangeValue, bgLow, bgHigh, bgUnit);
        }
    }
}
