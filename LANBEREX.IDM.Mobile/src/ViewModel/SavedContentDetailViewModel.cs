/*
 * Lists the articles of one saved-content group, opened from SavedContentViewModel with a
 * SavedContent parameter. OnNavigationStarted copies the group's thumbnails, sorted by title, into
 * ContentDetailSource. A RemovedArticleMessage received through the message queue drops the
 * unsaved article from that list. A tap opens the article details page by id.
 */
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class SavedContentDetailViewModel : BaseSettingsViewModel
    {
        #region Fields  
        private string _title;
        /// <summary>
        /// Replaced as a whole, never edited in place, whenever the group loads or an article is
        /// removed.
        /// </summary>
        private ObservableCollection<ContentThumbnail> _contentDetailSource;
        #endregion

        #region Properties
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Get and set the saved content list.
        /// </summary>
        public ObservableCollection<ContentThumbnail> ContentDetailSource
        {
            get => _contentDetailSource;
            set
            {
                _contentDetailSource = value;
                RaisePropertyChanged(nameof(ContentDetailSource));
            }
        }

        /// <summary>
        /// Command to view article details
        /// </summary>
        public ExclusiveRelayCommand<ContentThumbnail> ViewArticleDetailsCommand { get; set; }
        #endregion

        #region Constructor
        public SavedContentDetailViewModel()
        {
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<ContentThumbnail>(GoToArticleDetails);
            ContentDetailSource = new ObservableCollection<ContentThumbnail>();
            // Subscribed once at construction; with no message queue, removals never refresh the
            // list.
            messageQueue?.Register<RemovedArticleMessage>(this, RefreshContentList);
        }
        #endregion
        #region Life Cycle Methods
        /// <summary>
        /// Method will trigger when page navigated from one pae to another
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Other parameter types leave the title and list unchanged.
            if (parameters is SavedContent)
            {
                Title = (parameters as SavedContent).Title;
                List<ContentThumbnail> sourceList = new List<ContentThumbnail>();
                if ((parameters as SavedContent).ContentCollection != null)
                {
                    // Copied into a new list, so sorting does not reorder the collection held by
                    // the SavedContent.
                    sourceList.AddRange((parameters as SavedContent).ContentCollection);
                }
                if (sourceList != null)
                {
                    // OrderBy is stable and uses the default string comparer, so items with equal
                    // titles keep their original relative order.
                    sourceList = sourceList.OrderBy(x => x.Title).ToList();
                }
                // A null ContentCollection gives an empty source, not a null one,
                // so RefreshContentList can always filter it.
                ContentDetailSource = new ObservableCollection<ContentThumbnail>(sourceList);
            }
        }

        /// <summary>
        /// The page-view event carries the group title as Category; with no title, null is returned
        /// and no properties are sent.
        /// </summary>
        public override Dictionary<string, string> PageViewEventProperties()
        {
            if (Title != null)
            {
                return new Dictionary<string, string>()
                {
                    { "Category", Title }
                };
            }

            return null;
        }

        /// <summary>
        /// Refreshes the content list
        /// </summary>
        /// <param name="removedArticle"></param>
        private void RefreshContentList(RemovedArticleMessage removedArticle)
        {
            if (removedArticle != null)
            {
                // Only an unsave removes an item; a message saying the article is still saved
                // changes nothing.
                if (removedArticle.IsArticleSaved == false)
                {
                    // Every thumbnail whose Id matches the removed article's ContentId is dropped;
                    // with no match the same items come back in a new collection.
                    var revisedSource = ContentDetailSource.Where(x => x.Id != removedArticle.Article.ContentId).ToList();
                    ContentDetailSource = new ObservableCollection<ContentThumbnail>(revisedSource);
                    RaisePropertyChanged(nameof(ContentDetailSource));
                }
            }
        }
        #endregion

        #region Private Methods  
        /// <summary>
        /// Navigates to article details page
        /// </summary>
        /// <param name="article"></param>
        private void GoToArticleDetails(ContentThumbnail article)
        {
            if (article != null)
            {
                // Null taps are ignored; the details page receives only the article Id.
                navigationService.NavigateTo<ArticleDetailsViewModel>(article.Id);
            }
        }
        #endregion
    }
}
