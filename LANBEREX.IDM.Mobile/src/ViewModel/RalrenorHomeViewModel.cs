/*
 * Drives the home screen. It builds navigation commands for its tools, loads the FAQs, the
 * content-library card data and the saved content each time the page appears, and reloads saved
 * content when a bookmark message arrives. OnPageAppearing starts PageAppearingConfiguration
 * without awaiting it. That method runs the three loaders concurrently and, once all finish, sets
 * the DiGA program flag. Choosing an FAQ goes through SelectedFaq, whose setter navigates and then
 * resets itself to null. ChatEventArgs is a plain holder of chat event data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Chat;
using LANBEREX.IDM.Mobile.Services.Content;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Messages;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Carries a chat event's type, list position and message, plus whether the message is new;
    /// IsNew defaults to true.
    /// </summary>
    public class ChatEventArgs : EventArgs
    {
        public ChatEventType EventType;
        public int Index;
        public bool IsNew;
        public Message Message;

        public ChatEventArgs(ChatEventType type, int index, Message message, bool isNew = true)
        {
            EventType = type;
            Index = index;
            IsNew = isNew;
            Message = message;
        }
    }

    public class RalrenorHomeViewModel : BaseRalrenorViewModel
    {
        private readonly ISettingService settingService;
        private readonly IContentService contentService;
        private readonly IContentSelectorService contentSelectorService;

        /// <summary>
        /// Read from the base member CdeluUrl on each access; opened in the browser by
        /// GoToFindCDESite.
        /// </summary>
        public string CDERedirectURL => CdeluUrl;

        #region Commands

        /// <summary>
        /// Commands are public fields, not notified properties. They stay null until the
        /// constructor calls InitCommands.
        /// </summary>
        public ExclusiveRelayCommand GoToProgramHomepageCommand;
        public ExclusiveRelayCommand GoToChatCommand;
        public ExclusiveRelayCommand GoToFoodSwapCommand;
        public ExclusiveRelayCommand GoToMealSetCommand;
        public ExclusiveRelayCommand GoToRemindersCommand;
        public ExclusiveRelayCommand GoToFindCDECommand;
        public ExclusiveRelayCommand GoToRecipesCommand;
        public ExclusiveRelayCommand GoToNutritionCommand;
        public ExclusiveRelayCommand GoToQnACommand;
        public ExclusiveRelayCommand GoLearnSearchCommand;
        public ExclusiveRelayCommand GotoContentLibraryCommand;
        public ExclusiveRelayCommand<SavedContent> GoToBookmarksCommand;
        public ExclusiveRelayCommand<FaqContent> GotoFAQCommand { get; private set; }

        #endregion

        #region Fields
        private List<FaqContent> _faqs;
        private ObservableCollection<SavedContent> _savedContent;
        private FaqContent _selectedFaq;
        private string _contentLibraryImageSource;
        private string _contentDescription;
        private string _contentLibraryTitle;
        #endregion

        #region Properties

        public List<FaqContent> Faqs
        {
            get { return _faqs; }
            set { Set(ref _faqs, value); }
        }

        public ObservableCollection<SavedContent> SavedContent
        {
            get => _savedContent;
            set
            {
                _savedContent = value;
                RaisePropertyChanged(nameof(SavedContent));
            }
        }

        /// <summary>
        /// No change notification; set once in the constructor from resources.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// No change notification, so a bound view only sees the value from CheckForDiGAProgram if
        /// it reads the property again.
        /// </summary>
        public bool IsDiGAProgramAvailable { set; get; }

        /// <summary>
        /// Gets or sets the faq selection
        /// </summary>
        public FaqContent SelectedFaq
        {
            get { return _selectedFaq; }
            // After storing the value, ProcessFaqSelection navigates and sets SelectedFaq to null.
            // That re-enters this setter once and stops there, because the value is then null.
            set
            {
                Set(ref _selectedFaq, value);
                ProcessFaqSelection();
            }
        }

        public string ContentLibraryImageSource
        {
            get => _contentLibraryImageSource;
            set
            {
                _contentLibraryImageSource = value;
                RaisePropertyChanged(nameof(ContentLibraryImageSource));
            }
        }

        public string ContentDesription
        {
            get => _contentDescription;
            set
            {
                _contentDescription = value;
                RaisePropertyChanged(nameof(ContentDesription));
            }
        }

        public string ContentLibraryTitle
        {
            get => _contentLibraryTitle;
            set
            {
                _contentLibraryTitle = value;
                RaisePropertyChanged(nameof(ContentLibraryTitle));
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The bookmark message registration makes saved content reload whenever a
        /// BookmankArticleMessage is sent to this recipient.
        /// </summary>
        public RalrenorHomeViewModel(ISettingService settingService, IContentService contentService, IContentSelectorService contentSelectorService)
        {
            CheckSubOnBoarding = true;
            this.settingService = settingService;
            this.contentService = contentService;
            this.contentSelectorService = contentSelectorService;

            InitCommands();
            Title = AppResources.RalrenorTitle;
            messageQueue.Register<BookmankArticleMessage>(this, OnBookmarkArticleMessage);
        }

        #endregion

        #region Methods

        private void InitCommands()
        {
            GoToProgramHomepageCommand = new ExclusiveRelayCommand(GoToProgramHomepage);
            GoToChatCommand = new ExclusiveRelayCommand(GoToChat);
            GoToFoodSwapCommand = new ExclusiveRelayCommand(GoToFoodSwap);
            GoToMealSetCommand = new ExclusiveRelayCommand(GoToMealSet);
            GoToRemindersCommand = new ExclusiveRelayCommand(GoToReminders);
            GoToRecipesCommand = new ExclusiveRelayCommand(GoToRecipes);
            GoToFindCDECommand = new ExclusiveRelayCommand(GoToFindCDESite);
            GoToNutritionCommand = new ExclusiveRelayCommand(GoToNutrition);
            GoToQnACommand = new ExclusiveRelayCommand(GoToQnA);
            GoLearnSearchCommand = new ExclusiveRelayCommand(GoToLearnSearch);
            // GotoFAQCommand only assigns SelectedFaq; the property setter performs the
            // navigation.
            GoToBookmarksCommand = new ExclusiveRelayCommand<SavedContent>((savedContent) => GoToBookmarks(savedContent));
            GotoFAQCommand = new ExclusiveRelayCommand<FaqContent>(GotoFAQ);
            GotoContentLibraryCommand = new ExclusiveRelayCommand(GotoContentLibrary);
        }

        private void GotoContentLibrary()
        {
            // The title goes over as a plain string, which ContentLibraryCategoryViewModel takes
            // as its page title.
            navigationService.NavigateTo<ContentLibraryCategoryViewModel>(ContentLibraryTitle);
        }

        private void GotoFAQ(FaqContent faqContent)
        {
            SelectedFaq = faqContent;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // The field is cleared directly, with no notification, until GetSavedContentList
            // assigns the new list through the property.
            _savedContent = null;
            // Not awaited: the page appears at once, and faults surface only through the logging
            // continuation.
            PageAppearingConfiguration().ContinueWithExceptionLogging("RalrenorHomeViewModel - Failed in Page appearing config");
        }

        private async Task PageAppearingConfiguration()
        {
            // Each loader runs in Task.Run, so their property updates can raise notifications off
            // the UI thread. ConfigureAwait(false) lets CheckForDiGAProgram continue on a pool
            // thread too.
            await Task.WhenAll(                
                new List<Task>()
                {
                    Task.Run(async () => { await PopulateFaq(); }),
                    Task.Run(async () => { await SetContentLibraryData(); }),
                    Task.Run(async () => { await GetSavedContentList(); })
                }).ConfigureAwait(false);

            // Runs only after all three loaders complete. If one faults, WhenAll throws and this
            // check is skipped.
            CheckForDiGAProgram();            
        }

        private async Task SetContentLibraryData()
        {
            try
            {
                // When the feature is off, the card properties keep whatever they held before.
                if (!IsContentLibraryAvailable)
                {
                    return;
                }

                var titleResponse = await ContentService.FindContentByReferenceType("contentLibrary");
                // Example: a first entry with key "Library" and a null ImageUrl gives the title
                // "Library" and the image "placeholder_large". An empty response gives "Content
                // Library", "placeholder_large" and an empty description. The title comes from the
                // key, and the description from the first value's ValueString.
                ContentLibraryTitle = titleResponse.Any() ? titleResponse?.FirstOrDefault().Key : "Content Library";
                ContentLibraryImageSource = titleResponse.Any() ? titleResponse.FirstOrDefault().Value.ImageUrl ?? "placeholder_large" : "placeholder_large";
                ContentDesription = titleResponse.Any() ? titleResponse?.Values?.FirstOrDefault()?.ValueString ?? string.Empty : string.Empty;
            }
            catch (Exception exception)
            {
                LogError("Unable to set content Library card data ", exception);
            }
        }

        private void CheckForDiGAProgram()
        {
            // A missing configuration entry passes null as the program id.
            IsDiGAProgramAvailable = FeatureEnabledService.IsProgramActive("de_diga1_prg", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));
        }

        private async Task PopulateFaq()
        {
            try
            {
                if (!IsFAQAvailable)
                {
                    return;
                }

                // Only a non-null result replaces Faqs, through a notifying Set; a null result
                // keeps the existing list.
                var promoStarter = await ContentSelectorService.GetFaqsFromContentPacks().ConfigureAwait(false);
                if (promoStarter != null)
                {
                    Set(() => Faqs, ref _faqs, promoStarter);
                }
                
            }
            catch (Exception ex)
            {
                LogError("Unable to get promo starter from Dashboard page ", ex);
            }
        }

        private async Task GetSavedContentList()
        {
            // The continuation gets the finished load task. If it faulted, the error is logged and
            // SavedContent stays as it was, which is null after OnPageAppearing. Otherwise the
            // result goes through the notifying property.
            await settingService.GetSavedContentList().ContinueWith((task) =>
            {
                if (task != null)
                {
                    if (task.Exception != null)
                    {
                        LogError("Unable to get saved content", task.Exception);
                        return;
                    }
                    SavedContent = task.Result;
                }
            });
        }

        private void GoToProgramHomepage()
        {
            navigationService.NavigateTo<ProgramHomepageViewModel>();
            TrackRalrenorEvent("Program tool on ralrenor home - Clicked");
        }

        private void GoToChat()
        {
            navigationService.NavigateTo<RalrenorChatViewModel>();
        }

        private void GoToLearnSearch()
        {
            // A message from the chat bot name with one text attachment holding a force command is
            // passed as the navigation parameter, so the chat opens with that command.
            var message = new Message
            {
                AuthorId = ChatService.CHAT_BOT_NAME,
                DateTime = DateTimeOffset.Now,
                Attachments = new List<MessageAttachment>
                {
                    new MessageAttachment
                    {
                        Type = enumAttachmentType.Text,
                        Text = AppResources.RalrenorToolSearchLearnForceCommand
                    }
                }
            };

            navigationService.NavigateTo<RalrenorChatViewModel>(message);
        }

        private void GoToQnA()
        {
            navigationService.NavigateTo<QnADiabetesCategoriesViewModel>();
        }

        private void GoToNutrition()
        {
            // Same pattern as GoToLearnSearch, but with the nutrition force command.
            var message = new Message
            {
                AuthorId = ChatService.CHAT_BOT_NAME,
                DateTime = DateTimeOffset.Now,
                Attachments = new List<MessageAttachment>
                {
                    new MessageAttachment
                    {
                        Type = enumAttachmentType.Text,
                        Text = AppResources.RalrenorToolNutritionForceCommand
                    }
                }
            };
            navigationService.NavigateTo<RalrenorChatViewModel>(message);
        }

        private void GoToRecipes()
        {
            navigationService.NavigateTo<RecipeCategoriesViewModel>();
        }

        private void GoToFoodSwap()
        {
            // Food swap and meal set share FoodSwapPageViewModel and differ only in the
            // configuration key for contentId and the resource texts. A missing configuration
            // value sends a null contentId.
            navigationService.NavigateTo<FoodSwapPageViewModel>(new Dictionary<string, string>
            {
                { "contentId", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-food-swap-dialog", null) },
                { "greeting", AppResources.FoodSwapGreeting },
                { "title", AppResources.FoodSwapTitle }
            });
        }

        private void GoToMealSet()
        {
            navigationService.NavigateTo<FoodSwapPageViewModel>(new Dictionary<string, string>
            {
                { "contentId", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-meal-set-japan", null) },
                { "greeting", AppResources.MealSetGreeting },
                { "title", AppResources.MealSetTitle }
            });
        }

        private void GoToReminders()
        {
            TrackRalrenorEvent("Reminders tool on ralrenor home - Clicked");
            navigationService.NavigateTo<NotificationsRemindersViewModel>();
        }

        private void GoToFindCDESite()
        {
            TrackRalrenorEvent("Find a CDE on ralrenor home - Clicked");
            navigationService.NavigateToWeb(CDERedirectURL);
        }

        private void GoToBookmarks(SavedContent savedContent)
        {
            if (savedContent is null)
            {
                return;
            }

            // An exact string match against the localized data-report text sends that item to the
            // report list; every other item opens the detail page.
            if(savedContent.Title == AppResources.SavedContentDataReportText)
            {
                navigationService.NavigateTo<DataReportListViewModel>(savedContent);
            }
            else
            {
                navigationService.NavigateTo<SavedContentDetailViewModel>(savedContent);
            }

        }

        private void OnBookmarkArticleMessage(BookmankArticleMessage message)
        {         
            // Not awaited: the reload runs in the background, and its faults are logged inside its
            // continuation.
            GetSavedContentList();           
        }

        #region Faq

        /// <summary>
        /// Processes the selected faq and navigate to the faq detail
        /// </summary>
        private void ProcessFaqSelection()
        {
            // The null check ends the re-entry caused by resetting SelectedFaq below.
            if (SelectedFaq != null)
            {
                navigationService.NavigateTo<ArticleDetailsViewModel>(SelectedFaq.ContentId);
                SelectedFaq = null;
            }
        }
        #endregion

        #endregion

    }
}
