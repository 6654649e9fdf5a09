/*
 * Shows the articles of one category chosen on the category page. OnNavigationStarted reads the
 * title, the category display name and the category key from a string dictionary and resets
 * ContentArticles to an empty list. OnPageAppearing then fetches the articles for the stored key
 * and swaps them in. Between these two calls the key lives only in a private field, so navigation
 * has to start before the page appears. Tapping an article opens ArticleDetailsViewModel with that
 * article's id.
 */
using System;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;

using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Services.Content;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class ContentListViewModel : BaseRalrenorViewModel
    {
        #region Fields
        private string _selectedCategoryKey;
        private string _title;
        private string _selectedCategory;
        private List<ContentThumbnail> _contentArticles;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
            }
        }

        /// <summary>
        /// The setter raises no change notification, so code that needs the view to refresh goes
        /// through Set with the backing field.
        /// </summary>
        public List<ContentThumbnail> ContentArticles
        {
            get
            {
                return _contentArticles;
            }
            set
            {
                _contentArticles = value;
            }
        }

        public ExclusiveRelayCommand<ContentThumbnail> ViewArticleDetailsCommand { get; private set; }
        #endregion

        public ContentListViewModel()
        {
            ContentArticles = new List<ContentThumbnail>();
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<ContentThumbnail>(GoToArticleDetails);
        }
        /// <summary>
        /// The indexer throws KeyNotFoundException if any of the three keys is absent. When the
        /// parameter is not a dictionary, the previous title, category and key are kept.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            if (parameters is Dictionary<string, string>)
            {
                var parameValues = parameters as Dictionary<string, string>;
                Title = parameValues[nameof(Title)];
                SelectedCategory = parameValues[nameof(SelectedCategory)];
                _selectedCategoryKey = parameValues["SelectedCategoryKey"];
            }
            // Replaces the list with an empty one and notifies, so old items are not shown
            // while new content loads.
            Set(() => ContentArticles, ref _contentArticles, new List<ContentThumbnail>());
        }
        /// <summary>
        /// async void. IsReady is set in finally, so the page leaves its loading state whether the
        /// fetch succeeds, throws or returns nothing.
        /// </summary>
        public async override void OnPageAppearing()
        {
            base.OnPageAppearing();
            try
            {
                var contents = await ContentSelectorService.PullArticlesBasedOnCategory(_selectedCategoryKey);
                // A null or empty result leaves the empty list set during navigation, so no
                // articles from a previously shown category reappear.
                if (contents != null && contents.Any())
                {
                    Set(() => ContentArticles, ref _contentArticles, contents.ToList());
                }
            }
            catch (Exception ex)
            {
                LogError("ERROR: Unable to get content", ex);
            }
            finally
            {
                IsReady = true;
            }
        }
        /// <summary>
        /// Navigate to the relevant content page with the selected article
        /// </summary>
        /// <param name="article">Article.</param>
        private void GoToArticleDetails(ContentThumbnail article)
        {
            // Null taps are ignored, and only the article's Id is passed on.
            if (article != null)
            {
                navigationService.NavigateTo<ArticleDetailsViewModel>(article.Id);
            }
        }
    }
}
