/*
 * Builds the data behind the settings screens: the grouped settings menu, the profile
 * questionnaire with the user's current answers, and the saved-content summary. The menu is a flat
 * list of rows, shown or hidden by feature flags, configuration and verbose mode, then grouped by
 * section header. The questionnaire is rebuilt on each call: GetQuizInfo resets QuestionAndAnswer,
 * each AddChoices call adds one row per choice and records a summary answer, and GetProfileList
 * reads those summaries only after the quiz has been awaited. Saved content comes from the content
 * selector service and the local repository, with one section per content kind that has a count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

using LANBEREX.BLE.Mobile.Integration.Devices;

using Newtonsoft.Json;

using Tag = LANBEREX.Docstore.Models.IdmUser.Tag;
using ProfileQuestion = LANBEREX.IDM.Mobile.Model.ProfileQuestion;

namespace LANBEREX.IDM.Mobile.Services
{
    /// <summary>
    /// Supplies settings, profile-quiz and saved-content data to callers through ISettingService;
    /// the IErrorHandler is passed to ServiceBase, and GetSettingsList uses it to decide whether
    /// the debug section is shown.
    /// </summary>
    public class SettingService : ServiceBase, ISettingService
    {
        /// <summary>
        /// Maps each question title to the answer text shown for that question. It is replaced with
        /// a new dictionary at the start of every GetQuizInfo call and is null until the first one.
        /// </summary>
        public Dictionary<string, string> QuestionAndAnswer;
        private IContentSelectorService _contentSelectorService;
        /// <summary>
        /// Located from IoCRegistry on first use and cached in the field, so later accesses reuse
        /// the same instance.
        /// </summary>
        IContentSelectorService ContentSelectorService => _contentSelectorService ?? (_contentSelectorService = IoCRegistry.Locate<IContentSelectorService>());

        private IDeviceManager _deviceManager;
        IDeviceManager DeviceManager => _deviceManager ?? (_deviceManager = IoCRegistry.Locate<IDeviceManager>());

        /// <summary>
        /// Scratch list that GetArticleCollection rebuilds on every call and that GetArticleCount
        /// reads right after calling it.
        /// </summary>
        private List<ContentThumbnail> _articleCollection;

        public SettingService(IErrorHandler errorHandler) : base(errorHandler)
        {
        }

        /// <summary>
        /// Rows are added in display order, each tagged with its section header; the GroupBy at the
        /// end turns them into sections. IsLastElement marks the row that closes each section.
        /// </summary>
        public ObservableCollection<GroupedSetting> GetSettingsList()
        {
            _ = ConfigBuilder.GetAppConfiguration().GetJson<ApplicationOptions>("appconfiguration-application-options", null);

            var settingsList = new List<Setting>();

            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.SettingsProfileTitle });

            // The device condition is checked only after the feature flag, because &&
            // short-circuits.
            if (FeatureEnabledService.IsDevicesAndAppsAvailable() && DeviceManager.AvailableDevices.Count > 0) // Only show Device Management option if there is at least one device connected
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.SettingsDevicesAndAppsOptionTitle });
            }
            if (FeatureEnabledService.IsReminderEnabled())
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.NotificationsRemindersTitle });
            }
            // The email-preference row needs both the feature flag and a non-empty base URL in
            // configuration; a missing or empty value hides it even when the flag is on.
            if (FeatureEnabledService.IsEmailPreferenceEnabled() && !string.IsNullOrEmpty(ConfigBuilder.GetAppConfiguration().GetString("marketo-website-base-url")))
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.SettingsOptOutTitle });
            }
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.LoginSetting });
            // Logout is always added and always closes the Account section, since every optional
            // account row is added before it.
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsAccountHeader, Name = AppResources.SettingsLogoutTitle, IsLastElement = true });

            // The CE mark and contributors flags are read here and tested further down, where
            // their rows fall in the Support order.
            var cemarkEnabled = FeatureEnabledService.IsCEMarkEnabled();
            var contributorsEnabled = FeatureEnabledService.IsContributorsEnabled();
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.SettingsUserManual });
            if (FeatureEnabledService.IsFAQAvailable())
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.SettingsFaqs });
            }
            if (contributorsEnabled)
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.ContributorsText });
            }
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.SettingsContactSupportTitle });
            if (FeatureEnabledService.IsScanQRAvailable())
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.ScanUpcTitle });
            }
            if (cemarkEnabled == true)
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.SettingsCEMark, });
            }

            // When present, the deletion row comes last in Support and carries the closing flag.
            if (FeatureEnabledService.IsDataDeletionAvailable())
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsSupportHeader, Name = AppResources.AccountDeletionTitle, IsLastElement = true });
            }

            // Legal Docs section
            var imprintEnabled = FeatureEnabledService.IsImprintEnabled();
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsLegalDocsHeader, Name = AppResources.SettingsTermsAndConditionsTitle });
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsLegalDocsHeader, Name = AppResources.SettingsPrivacyHeader });
            // The disclaimer closes the Legal section only when no imprint row will follow it:
            // with imprint disabled, IsLastElement is !false, which is true; with imprint enabled,
            // it is false and the imprint row closes the section instead.
            settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsLegalDocsHeader, Name = AppResources.SettingsMedicalDisclaimerTitle, IsLastElement = !imprintEnabled });

            if (imprintEnabled)
            {
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsLegalDocsHeader, Name = AppResources.SettingsImprintTitle, IsLastElement = true });
            }

            // Debug Information Section
            if (errorHandler.IsVerboseMode())
            {
                // These rows exist only in verbose mode and form the final section, with the
                // file-list row closing it.
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.SettingsAppVersionTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugAppLogTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugClearAuthTokensTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugCPODocumentTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugLocateDocumentTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugOverrideCPODocumentTitle });
                settingsList.Add(new LANBEREX.IDM.Mobile.Model.Setting { Header = AppResources.SettingsDebugHeader, Name = AppResources.DebugListFiles, IsLastElement = true });
            }
            // LINQ GroupBy keeps keys in order of first appearance and keeps row order within each
            // group, so sections come out as Account, Support, Legal and Debug, matching the order
            // of the Add calls.
            return new ObservableCollection<GroupedSetting>(settingsList.GroupBy(item => item.Header).Select(sourcegroup => new GroupedSetting(key: sourcegroup.Key, items: sourcegroup)));
        }

        /// <summary>
        /// Each group is one question, keyed by its title. The summary comes from
        /// QuestionAndAnswer, which GetQuizInfo has filled before this lambda runs. Where a title
        /// has no entry, such as the target-range row, FirstOrDefault gives null.
        /// </summary>
        public async Task<ObservableCollection<GroupedProfileQuestion>> GetProfileList()
        {
            return new ObservableCollection<GroupedProfileQuestion>((await GetQuizInfo()).GroupBy(x => x.Header)
                .Select(grp => new GroupedProfileQuestion(grp.Key, QuestionAndAnswer.Where(x => x.Key.Equals(grp.Key)).Select(x => x.Value).Distinct().FirstOrDefault(),
                    false, grp)));
        }

        /// <summary>
        /// Builds the quiz rows one question at a time into a single collection. The questions are:
        /// diabetes type, treatment plan, optional A1C, activity, food, blood-glucose unit and a
        /// trailing target-range row. The calls are awaited in sequence because they share one
        /// collection and the dictionary, and the row order sets the order of the groups.
        /// </summary>
        private async Task<ObservableCollection<ProfileQuestion>> GetQuizInfo()
        {
            // This first instance is replaced by the return value of the first AddChoices call,
            // which returns the same object it was given.
            var questionList = new ObservableCollection<ProfileQuestion>();
            QuestionAndAnswer = new Dictionary<string, string>();

            // Single-answer question. CurrentSelection finds the stored answer by matching user
            // tags of type "diabetes", the type of the first choice's first tag.
            questionList = await AddChoices(questionList, new Services.Users.ProfileQuestion("onboarding2", "en")
            {
                Title = AppResources.Onboarding2Title,
                Choices = new List<Services.Users.ProfileQuestion.Choice> {
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding2PrediabetesLabel,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_pre", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding2Type2Label,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_type2", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding2Type1Label,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_type1", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding2UnknownLabel,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_notype", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding2NoDiabetesLabel,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_no", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.OnboardingNoAnswerLabel,
                        ContentTagIds = new List<Tag> { new Tag("diabetes", "diabetes_noanswer", 1f) }
                    }
                }
            });

            // The true argument makes this multiple-answer, so every user tag of type "plan" that
            // matches a choice marks that row as answered.
            questionList = await AddChoices(questionList, new Services.Users.ProfileQuestion("onboarding3", "en")
            {
                Title = AppResources.Onboarding3Title,
                Choices = new List<Services.Users.ProfileQuestion.Choice> {
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3LifestyleLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_diet", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3PillsLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_pills", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3NonInsulinLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_noshot", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3SingleInsulinLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_1shot", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3TwoOrMoreInsulinLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_moreshots", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3PenLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "inject_pen", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3SyringeLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "inject_syringe", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding3PumpTherapyLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_pump", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.OnboardingNoAnswerLabel,
                        ContentTagIds = new List<Tag> { new Tag("plan", "plan_noanswer", 1f) }
                    }

                }
            }, true);
            // Controlled by the a1c-settings-enabled configuration value. When it is off, no A1C
            // rows or summary are produced and the question is skipped in the grouped list.
            if (IsA1CLevelAvailable)
            {
                questionList = await AddChoices(questionList, new Services.Users.ProfileQuestion("onboarding4", "en")
                {
                    Title = AppResources.Onboarding4Title,
                    Choices = new List<Services.Users.ProfileQuestion.Choice> {
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.Onboarding4LessThan7Label,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_low", 1f) }
                        },
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.Onboarding4Btwn7And9Label,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_medium", 1f) }
                        },
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.Onboarding4Above9Label,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_high", 1f) }
                        },
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.Onboarding4UnknownLabel,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_unknown", 1f) }
                        },
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.Onboarding4NoTestLabel,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_notest", 1f) }
                        },
                        new Services.Users.ProfileQuestion.Choice {
                            Text = AppResources.OnboardingNoAnswerLabel,
                            ContentTagIds = new List<Tag> { new Tag("a1c", "a1c_noanswer", 1f) }
                        }
                    }
                });
            }

            // Single-answer activity question, matched against user tags of type "activity".
            questionList = await AddChoices(questionList, new Services.Users.ProfileQuestion("onboarding5", "en")
            {
                Title = AppResources.Onboarding5Title,
                Choices = new List<Services.Users.ProfileQuestion.Choice> {
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding5DailyLabel,
                        ContentTagIds = new List<Tag> { new Tag("activity", "activity_daily", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding5TwoTo3Label,
                        ContentTagIds = new List<Tag> { new Tag("activity", "activity_less", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding5AtLeast4Label,
                        ContentTagIds = new List<Tag> { new Tag("activity", "activity_more", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding5NotActiveLabel,
                        ContentTagIds = new List<Tag> { new Tag("activity", "activity_no", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.OnboardingNoAnswerLabel,
                        ContentTagIds = new List<Tag> { new Tag("activity", "activity_noanswer", 1f) }
                    }
                }
            });

            // Multiple-answer food question; the summary joins every matched label, for example
            // the vegetarian and gluten-free labels when both tags are stored.
            questionList = await AddChoices(questionList, new Services.Users.ProfileQuestion("onboarding6", "en")
            {
                Title = AppResources.Onboarding6Title,
                Choices = new List<Services.Users.ProfileQuestion.Choice> {
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6VegetarianLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_vegetarian", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6NutFreeLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_nutfree", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6LowFatLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_lowfat", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6GlutenFreeLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_glutenfree", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6LowSodiumLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_lowsodium", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.Onboarding6NoDietLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_nodiet", 1f) }
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = AppResources.OnboardingNoAnswerLabel,
                        ContentTagIds = new List<Tag> { new Tag("food", "food_noanswer", 1f) }
                    }
                }
            }, true);

            // These choices carry no ContentTagIds, so their rows get null TagIds. Their answer
            // comes from app preferences rather than user tags.
            var question = new Services.Users.ProfileQuestion("bgunits", "en")
            {
                Title = AppResources.Onboarding7Title,
                Choices = new List<Services.Users.ProfileQuestion.Choice> {
                    new Services.Users.ProfileQuestion.Choice {
                        Text = UnitOfMeasure.MilligramsPerDeciliter.ToString(),
                    },
                    new Services.Users.ProfileQuestion.Choice {
                        Text = UnitOfMeasure.MillimolesPerLiter.ToString(),
                    }
                }
            };

            // The preferred unit is turned into a string with the same ToString used for the
            // choice texts, so it equals one choice's Text. Supplying it means AddChoices does not
            // call CurrentSelection, which reads Choices[0].ContentTagIds[0] and would find no
            // tags here.
            var preferredBgUnit = new List<string> { AppPreferencesService.GetPreferredBgUnit().ToString() };
            questionList = await AddChoices(questionList, question, false, preferredBgUnit, question =>
            {
                // Defaults to mg/dL. Any Detail that differs from the mg/dL text, ignoring case,
                // selects mmol/L. For example, Detail equal to MillimolesPerLiter.ToString() fails
                // the comparison and switches the unit.
                UnitOfMeasure selectedBgUnit = UnitOfMeasure.MilligramsPerDeciliter;
                if (!string.Equals(question.Detail, selectedBgUnit.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    selectedBgUnit = UnitOfMeasure.MillimolesPerLiter;
                }

                // The preference update is not awaited; ContinueWithExceptionLogging logs a
                // failure under the given message instead of passing it to the handler's caller.
                AppPreferencesService.UpdatePreferredBgUnit(selectedBgUnit).ContinueWithExceptionLogging("Failed to update BG unit prefs");
            });

            // A header-only row that is both first and last, so it forms its own one-row group. It
            // has no QuestionAndAnswer entry.
            questionList.Add(new ProfileQuestion { Header = AppResources.BGTargetRange, IsFirstElement = true, IsLastElement = true });

            return questionList;
        }

        /// <summary>
        /// Works out the current answer(s), adds one row per choice to source and records the
        /// summary under the question title. It returns the same collection it received, now
        /// extended. The question's Choices list decides how many rows are added and which ones are
        /// flagged first and last.
        /// </summary>
        private async Task<ObservableCollection<ProfileQuestion>> AddChoices(ObservableCollection<ProfileQuestion> source, Services.Users.ProfileQuestion question, bool supportMultipleAnswers = false,
            List<string> selectedAnswers = null,
            Action<ProfileQuestion> selectionHandler = null)
        {
            string selectedAnswer = null;
            List<string> selectedAnswerList = null;

            // Supplied answers take precedence over the user document. In single mode only the
            // first one counts, and an empty list gives null.
            if (selectedAnswers != null)
            {
                if (!supportMultipleAnswers)
                {
                    selectedAnswer = selectedAnswers.FirstOrDefault();
                }
                else
                {
                    selectedAnswerList = selectedAnswers;
                }
            }
            else if (!supportMultipleAnswers)
            {
                selectedAnswer = await CurrentSelection(question);
            }
            else
            {
                selectedAnswerList = await CurrentSelectionList(question);
            };
            
            var title = question.Title;
            foreach (var choice in question.Choices)
            {
                // IsAnswer compares choice texts with the selected text or list. First and last
                // rows are found by comparing each choice's Text with the texts of Choices[0] and
                // the final choice.
                source.Add(new ProfileQuestion
                {
                    Header = title,
                    Detail = choice.Text,
                    IsAnswer = supportMultipleAnswers ? selectedAnswerList.Contains(choice.Text) : (selectedAnswer == choice.Text),
                    SupportMultipleAnswers = supportMultipleAnswers,
                    TagIds = choice.ContentTagIds,
                    IsFirstElement = question?.Choices[0].Text == choice.Text,
                    IsLastElement = question?.Choices[question.Choices.Count - 1].Text == choice.Text,
                    SelectionHandler = selectionHandler
                });
            };

            // Multiple-answer questions report a joined label list, or the no-answer text when
            // nothing matched. For example, stored tags plan_pills and plan_pump give the pills
            // and pump labels joined by DelimiterHelper.
            if (supportMultipleAnswers)
            {
                selectedAnswer = selectedAnswerList.Any() ? DelimiterHelper.DelimitList(selectedAnswerList) : AppResources.NoAnswerSelectedText;
            }

            // A null answer can only happen in single mode when the supplied list is empty. In
            // that case nothing is recorded, and GetProfileList shows a null summary for that
            // question.
            if (selectedAnswer != null)
            {
                // Updates the entry instead of adding it again, since Dictionary.Add throws on a
                // duplicate title.
                if (QuestionAndAnswer.ContainsKey(title))
                {
                    QuestionAndAnswer[title] = selectedAnswer;
                }
                else
                {
                    QuestionAndAnswer.Add(title, selectedAnswer);
                }
            }

            return source;
        }

        /// <summary>
        /// Returns the Text of the choice whose tag value matches a user tag of the question's tag
        /// type. Without a user document or tags it returns an empty string; with tags but no match
        /// it returns the no-answer text. For example, a stored tag ("diabetes", "diabetes_type2")
        /// returns the type 2 label. The question's first choice must carry at least one tag,
        /// because its type is read from Choices[0].ContentTagIds[0].
        /// </summary>
        private async Task<string> CurrentSelection(Services.Users.ProfileQuestion quiz)
        {
            var ret = AppResources.NoAnswerSelectedText;

            var user = await UserProfileService.GetUserDoc();
            if (user?.Tags == null)
                return string.Empty;

            // Look for an existing tag of the same type, return the matching choice if found.
            foreach (var existingDocTag in user.Tags)
            {
                // The first matching tag in user.Tags order wins, because the method returns on
                // the first value match.
                if (existingDocTag.Type == quiz.Choices[0].ContentTagIds[0].Type)
                {
                    foreach (var choice in quiz.Choices)
                    {
                        // Choices without tags are skipped here, but the type lookup above still
                        // needs tags on the first choice.
                        if (choice.ContentTagIds == null)
                            continue;

                        foreach (var tag in choice.ContentTagIds)
                        {
                            if (tag.Value == existingDocTag.Value)
                            {
                                return choice.Text;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Collects the text of every choice whose tag value matches a user tag of the question's
        /// type, adding one entry per match in user.Tags order. Without a user document or tags it
        /// returns an empty list, which AddChoices summarises as the no-answer text.
        /// </summary>
        async Task<List<string>> CurrentSelectionList(Services.Users.ProfileQuestion quiz)
        {
            var user = await UserProfileService.GetUserDoc();
            if (user?.Tags == null)
                return new List<string>();
            List<string> ret = new List<string>();

            // Look for existing tags of the same type, collect the matching choices.
            foreach (var existingDocTag in user.Tags)
            {
                if (existingDocTag.Type == quiz.Choices[0].ContentTagIds[0].Type)
                {
                    foreach (var choice in quiz.Choices)
                    {
                        if (choice.ContentTagIds == null)
                            continue;

                        foreach (var tag in choice.ContentTagIds)
                        {
                            if (tag.Value == existingDocTag.Value)
                            {
                                ret.Add(choice.Text);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Read from configuration on every access; false when the key is absent.
        /// </summary>
        private bool IsA1CLevelAvailable => ConfigBuilder.GetAppConfiguration().GetBool("a1c-settings-enabled", false);

        /// <summary>
        /// Stores the tags of the chosen row on the user profile. QuestionAndAnswer is not changed
        /// here, so summaries reflect the change only after GetProfileList runs again.
        /// </summary>
        public async Task SaveProfileQuizResult(ProfileQuestion question)
        {
            await UserProfileService.AddUpdateUserProfileMultipleChoiceTags(question.TagIds);
        }

        /// <summary>
        /// Builds sections in the order Articles, Data reports, Recipes, Tutorials, Videos, and
        /// adds each only when its count string is non-empty. A gallery key that exists with no
        /// items gives "0", which is non-empty, so that section still appears.
        /// </summary>
        public async Task<ObservableCollection<SavedContent>> GetSavedContentList()
        {
            var contentDoc = await ContentSelectorService.GetSavedContent();

            var collection = new ObservableCollection<SavedContent>();

            // GetArticleCount builds the merged article list once, and GetArticleCollection below
            // builds it again, replacing _articleCollection with a new list.
            if (!string.IsNullOrEmpty(GetArticleCount(contentDoc)))
            {
                collection.Add(new SavedContent
                {
                    Title = AppResources.SavedContentArticleText,
                    ContentCollection = GetArticleCollection(contentDoc),
                    Count = GetArticleCount(contentDoc),
                });
            }

            //new data report
            var dataReport = await GetReportCount();
            // The report count is null when the repository returns null and empty when there is no
            // user document; both hide the section. Inside the initializer, the user document and
            // repository are queried again for the collection and the count.
            if (!string.IsNullOrEmpty(dataReport))
            {
                collection.Add(new SavedContent
                {
                    Title = AppResources.SavedContentDataReportText,
                    ReportCollection = await GetReportCollection(),
                    Count = await GetReportCount()
                });
            }


            // Recipes, tutorials and videos each map to one gallery key, unlike articles, which
            // merge many keys.
            if (!string.IsNullOrEmpty(GetContentCount(contentDoc, "recipe")))
            {
                collection.Add(new SavedContent
                {
                    Title = AppResources.SavedContentRecipeText,
                    ContentCollection = GetContentCollection(contentDoc, "recipe"),
                    Count = GetContentCount(contentDoc, "recipe"),
                });
            }

            if (!string.IsNullOrEmpty(GetContentCount(contentDoc, "tutorial")))
            {
                collection.Add(new SavedContent
                {
                    Title = AppResources.SavedContentTutorialext,
                    ContentCollection = GetContentCollection(contentDoc, "tutorial"),
                    Count = GetContentCount(contentDoc, "tutorial"),
                });
            }

            if (!string.IsNullOrEmpty(GetContentCount(contentDoc, "video")))
            {
                collection.Add(new SavedContent
                {
                    Title = AppResources.SavedContentVideoText,
                    ContentCollection = GetContentCollection(contentDoc, "video"),
                    Count = GetContentCount(contentDoc, "video"),
                });
            }

            return collection;
        }

        /// <summary>
        /// Gallery keys merged into the single Articles section. A new list is returned on each
        /// call, so callers cannot change the set.
        /// </summary>
        public List<string> ArticleType()
        {
            return new List<string>
            {
                "healthyLiving",
                "activity",
                "article",
                "basics",
                "emotional-health",
                "exercise-activity",
                "food-nutrition",
                "injection-technique",
                "insulin-therapy",
                "insurance",
                "monitoring",
                "non-insulin-therapy",
                "pump-therapy",
                "risk-reduction"
            };
        }

        /// <summary>
        /// Returns the item count as a string, "0" when the key exists but holds no items, and an
        /// empty string when the key is absent. Count() enumerates the gallery.
        /// </summary>
        private string GetContentCount(SavedContentSummary savedContentSummary, string contentType)
        {
            if (savedContentSummary.SavedContentGalleries.TryGetValue(contentType, out var collection))
            {
                return collection.Count().ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the gallery for the key, or null when no key is given or the key is absent.
        /// </summary>
        private IEnumerable<ContentThumbnail> GetContentCollection(SavedContentSummary savedContentSummary, string contentType = null)
        {
            if (contentType != null && savedContentSummary.SavedContentGalleries.TryGetValue(contentType, out var collection))
            {
                return collection;
            }

            return null;
        }

        /// <summary>
        /// Concatenates the galleries for every key in ArticleType, in that list's order, skipping
        /// keys that are absent. Each call replaces _articleCollection.
        /// </summary>
        private IEnumerable<ContentThumbnail> GetArticleCollection(SavedContentSummary savedContentSummary)
        {
            _articleCollection = new List<ContentThumbnail>();

            foreach (var type in ArticleType())
            {
                if (savedContentSummary.SavedContentGalleries.TryGetValue(type,
                    out var collection))
                {
                    _articleCollection.AddRange(collection);
                }
            }

            return _articleCollection;
        }

        /// <summary>
        /// The user document only acts as a gate: with no user the result is empty. Passing
        /// int.MaxValue as the limit asks the repository for every PatientDataReport. A null
        /// repository result gives a null string.
        /// </summary>
        private async Task<string> GetReportCount()
        {
            var user = await UserProfileService.GetUserDoc();
            if (user != null)
            {
                var getData = Repo.GetAllDocumentsOfType<PatientDataReport>(int.MaxValue);

                return getData?.Count.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same user-document gate as GetReportCount, but returns an empty list instead of
        /// an empty string when there is no user.
        /// </summary>
        private async Task<IEnumerable<PatientDataReport>> GetReportCollection()
        {
            var user = await UserProfileService.GetUserDoc();
            if (user != null)
            {
                return Repo.GetAllDocumentsOfType<PatientDataReport>(int.MaxValue);
            }

            return new List<PatientDataReport>();
        }

        /// <summary>
        /// Depends on GetArticleCollection having just refilled _articleCollection. Unlike
        /// GetContentCount, it returns an empty string rather than "0" when no article galleries
        /// hold items, so an empty Articles section is hidden.
        /// </summary>
        private string GetArticleCount(SavedContentSummary savedContentSummary)
        {
            if (GetArticleCollection(savedContentSummary).Any())
            {
                return _articleCollection?.Count.ToString();
            }

            return string.Empty;
        }
    }
}
