/*
 * Shows one food swap article: on navigation it reads the title and content id from a string
 * dictionary, loads the article asynchronously and publishes it through Article when the load
 * succeeds. The title also feeds the page view analytics properties.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Content;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class FoodSwapDetailViewModel : BaseRalrenorViewModel
    {
        private readonly IContentService contentService;

        public FoodSwapDetailViewModel(IContentService contentService)
        {
            this.contentService = contentService;
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // The cast and key lookups throw if parameters is not a Dictionary<string, string> or
            // lacks the "title" or "contentId" key.
            var paramDict = (Dictionary<string, string>)parameters;
            Title = paramDict["title"];

            var contentId = paramDict["contentId"];

            contentService.FindContentById<ArticleDoc>(contentId).ContinueWith(task =>
            {
                if (task != null)
                {
                    // A faulted load is only logged, so Article keeps its previous value, null on
                    // a first visit.
                    if (task.Exception != null)
                    {
                        LogError($"Unable to get food swap article {contentId}", task.Exception);
                    }
                    else
                    {
                        Article = task.Result;
                    }
                }
            });
        }

        public override Dictionary<string, string> PageViewEventProperties()
        {
            // Returns {"Food": title} when a title is set, and null when it is null or empty.
            if (!String.IsNullOrEmpty(Title))
            {
                return new Dictionary<string, string>
                {
                    { "Food", Title }
                };
            }

            return null;
        }

        public string Title { get; set; }

        private ArticleDoc _article;

        public ArticleDoc Article
        {
            get => _article;
            set
            {
                _article = value;
                RaisePropertyChanged(nameof(Article));
            }
        }
    }
}
