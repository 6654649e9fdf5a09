/*
 * Backs a page that shows one article, loads it from an id or takes it directly, and lets the user
 * save or unsave it. OnNavigationStarted resets state, then either hands off to a quiz workflow or
 * fills Article and checks its saved state through the content selector service. The toggle
 * command flips the saved flag through SaveArticle or UnsaveArticle and broadcasts the result,
 * while leaving the page sends dismissal, removal and view-log notices. Every service call builds
 * its ContentItem with the same content-type rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// View model for the Article Details page
    /// </summary>
    public class ArticleDetailsViewModel : BaseBDViewModel
    {
        /// <summary>
        /// Loads the article document by id.
        /// </summary>
        protected readonly IContentService contentService;
        /// <summary>
        /// Handles quiz lookup, saved state, save/unsave and view logging.
        /// </summary>
        protected readonly IContentSelectorService contentSelectorService;
        /// <summary>
        /// Runs ToggleArticleSaveState; the command parameter is ignored.
        /// </summary>
        public ExclusiveAsyncCommand ToggleArticleSaveCommand;
        public ExclusiveRelayCommand SendArticleViewedCommand;

        /// <summary>
        /// Backing field for Article; it is written only through Set so that change notification
        /// for Article is raised.
        /// </summary>
        private ArticleDoc _article;
        private bool _isArticleSaved;
        public override bool LogPageExit => true;
        /// <summary>
        /// A new array is built on each access. Listed types are sent to services as-is; any other
        /// type is replaced by VirtualContentType when present.
        /// </summary>
        public string[] DynamicContentTypeCategories => new string[] { "recipe", "article", "tutorial", "video" };

        public ArticleDetailsViewModel(IContentService contentService, IContentSelectorService contentSelectorService)
        {
            this.contentService = contentService;
            this.contentSelectorService = contentSelectorService;

            ToggleArticleSaveCommand = new ExclusiveAsyncCommand(o => ToggleArticleSaveState());
            SendArticleViewedCommand  = new ExclusiveRelayCommand(SendArticleViewedMessage);
        }

        private void OpenQuiz(DisplayedQuiz quiz)
        {
            if (quiz != null)
            {
                // The quiz is opened without a back step, pops to root when done and shows a close
                // button.
                var param = new Dictionary<WorkflowNavigationParameters, object>();
                param.Add(WorkflowNavigationParameters.Workflow, quiz);
                param.Add(WorkflowNavigationParameters.CanGoBack, false);
                param.Add(WorkflowNavigationParameters.PopToRootOnDone, true);
                param.Add(WorkflowNavigationParameters.ShowCloseButton, true);
                navigationService.NavigateTo<WorkflowPageViewModel>(param);
            }
        }

        public override async void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // State is cleared first so a reused view model does not show the previous article or
            // saved flag while loading.
            IsReady = false;
            _isArticleSaved = false;
            _article = null;

            string article_id = null;

            // Accepted parameters are a string id, a dictionary whose first value is the id, or a
            // ready ArticleDoc; anything else leaves the page not ready.
            if (parameters is string)
            {
                article_id = (string)parameters;
            }
            else if (parameters is Dictionary<string, string>)
            {
                // An empty dictionary makes ElementAt(0) throw.
                article_id = (parameters as Dictionary<string, string>).Values?.ElementAt(0);
            }

            if (article_id != null)
            {
                DisplayedQuiz quiz = await contentSelectorService.GetDisplayedQuiz(article_id);
                // A quiz with a content id takes priority over the article: this page is popped
                // and the quiz workflow is pushed instead.
                if (quiz != null
                    && quiz.ContentItem?.ContentId != null)
                {
                    navigationService.GoBack();
                    OpenQuiz(quiz);
                }
                else
                {
                    // The lookup is not awaited; the continuation hands its work to the main
                    // thread, which sets Article and IsReady.
                    contentService.FindContentById<ArticleDoc>(article_id).ContinueWith(task => Device.BeginInvokeOnMainThread(() =>
                    {
                        if (task != null)
                        {
                            if (task.Exception != null)
                            {
                                LogError($"Unable to get article {parameters}", task.Exception);
                            }
                            else
                            {
                               // Set is passed the property name because Article has no setter of
                               // its own.
                               this.Set(ref _article, task.Result, nameof(Article));
                                SetIsArticleSaved();
                            }
                        }
                        // IsReady becomes true whether the lookup failed or succeeded.
                        IsReady = true;
                    }));
                }
            }
            else if (parameters is ArticleDoc)
            {
                // A passed document needs no lookup, so the page becomes ready at once.
                this.Set(ref _article, (ArticleDoc)parameters, nameof(Article));
                SetIsArticleSaved();
                IsReady = true;
            }
        }

        private void SetIsArticleSaved()
        {
            if (this.Article != null)
            {
                // Content type rule: "video" stays "video"; another type with VirtualContentType
                // "x" becomes "x"; with VirtualContentType null the original type is kept.
                var contentItem = new ContentItem(this.Article.ContentId) 
                    {ContentType = DynamicContentTypeCategories.Contains(Article.ContentType) ? Article.ContentType : this.Article.VirtualContentType ?? this.Article.ContentType};
                // The saved check is not awaited, so IsArticleSaved updates later through Set,
                // which raises change notification.
                contentSelectorService.IsContentItemSaved(contentItem).ContinueWith(task =>
                {
                    if (task != null)
                    {
                        if (task.Exception != null)
                        {
                            LogError($"Unable to set article saved state {this.Article.ContentId}", task.Exception);
                        }
                        else
                        {
                            Set(() => IsArticleSaved, ref _isArticleSaved, task.Result);
                        }
                    }
                });
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            // Send message to home if user re-routed into workflow tab
            messageQueue.Send(new PopupPageDismissalMessage());

            // If content is removed then notify users via message queue
            if (!this.IsArticleSaved)
            {
                // Sent whenever the flag is false, including when no article was loaded, in which
                // case Article is null.
                messageQueue.Send(new RemovedArticleMessage() {IsArticleSaved = this.IsArticleSaved, Article = this.Article});
            }

            if (this.Article != null)
            {
                var contentItem = new ContentItem(this.Article.ContentId)
                {
                    ContentType = DynamicContentTypeCategories.Contains(Article.ContentType) ? Article.ContentType : this.Article.VirtualContentType ?? this.Article.ContentType
                };
                // The null-conditional operator skips both the log call and the error handler when
                // the service is null.
                contentSelectorService?.LogContentView(contentItem)
                    .ContinueWithExceptionHandler(ex => LogError($"Unable to mark article as viewed {this.Article.ContentId}", ex));
            }
        }

        /// <summary>
        /// Supplies properties for the page-view event, using the same content-type rule as the
        /// service calls.
        /// </summary>
        public override Dictionary<string, string> PageViewEventProperties()
        {
            if (this.Article != null)
            {
                return new Dictionary<string, string>
                {
                    {"Article Title", this.Article.Title},
                    {"Article ID", this.Article.ContentId},
                    {"Content Type", DynamicContentTypeCategories.Contains(Article.ContentType) ? Article.ContentType : this.Article.VirtualContentType ?? this.Article.ContentType}
                };
            }

            // Without an article no properties are supplied.
            return null;
        }

        public ArticleDoc Article
        {
            get => _article;
        }

        /// <summary>
        /// Assigning through this setter raises no change notification; code that must update
        /// bindings uses Set instead.
        /// </summary>
        public bool IsArticleSaved { get => _isArticleSaved; set => _isArticleSaved = value; }

        /// <summary>
        /// Does nothing when no article is loaded, so no message is sent.
        /// </summary>
        async Task ToggleArticleSaveState()
        {
            if (this.Article != null)
            {
                if (IsArticleSaved)
                {
                    await UnsaveArticle();
                }
                else
                {
                    await SaveArticle();
                }

                // Sent after the await, so Bookmarked carries the new state; ContentType here is
                // the raw type, not the derived one.
                messageQueue.Send(new BookmankArticleMessage()
                    {Bookmarked = IsArticleSaved, ContentId = Article.ContentId, ContentType = Article.ContentType});
            }
        }

        async Task SaveArticle()
        {
            // A failed service call is only logged; the analytics event and flag change below
            // still run.
            try
            {
                var contentItem = new ContentItem(this.Article.ContentId)
                {
                    ContentType = DynamicContentTypeCategories.Contains(Article.ContentType) ? Article.ContentType : this.Article.VirtualContentType ?? this.Article.ContentType
                };
                await contentSelectorService.SaveContentItem(contentItem);
            }
            catch (Exception ex)
            {
                LogError($"Error saving article {Article.ContentId}", ex);
            }

            analyticsService.TrackEventInBackground("Content - Save Article", buildArticleAnalyticsDict());

            // Set raises change notification for IsArticleSaved so bound views update.
            Set(() => IsArticleSaved, ref _isArticleSaved, true);
        }

        async Task UnsaveArticle()
        {
            // As in SaveArticle, an exception is logged and the flag is still set to false
            // afterwards.
            try
            {
                var contentItem = new ContentItem(this.Article.ContentId)
                {
                    ContentType = DynamicContentTypeCategories.Contains(Article.ContentType) ? Article.ContentType : this.Article.VirtualContentType ?? this.Article.ContentType
                };
                await contentSelectorService.UnsaveContentItem(contentItem);
            }
            catch (Exception ex)
            {
                LogError($"Error unsaving article {Article.ContentId}", ex);
            }

            analyticsService.TrackEventInBackground("Content - Remove Artcle", buildArticleAnalyticsDict());

            Set(() => IsArticleSaved, ref _isArticleSaved, false);
        }

        /// <summary>
        /// Does nothing until Article is set.
        /// </summary>
        private void SendArticleViewedMessage()
        {
            if (Article != null)
                messageQueue.Send(new ArticleViewedMessage(){Article = Article});
        }

        /// <summary>
        /// Builds analytics properties under keys that differ from PageViewEventProperties, using
        /// the raw ContentType; it returns an empty dictionary when no article is loaded.
        /// </summary>
        private Dictionary<string, string> buildArticleAnalyticsDict()
        {
            // Apparently we switch category types even where we are displaying the same page properties 
            // cool and definitely not confusing for anyone
            // :(

            var articleDict = new Dictionary<string, string>();

            if (Article != null)
            {
                articleDict.Add("Content Type", Article.ContentType);
                articleDict.Add("Content Title", Article.Title);
                articleDict.Add("Content ID", Article.ContentId);
                // Timestamp is UTC, with a 24-hour clock and no time zone marker.
                articleDict.Add("Datetime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            return articleDict;
        }
    }
}
