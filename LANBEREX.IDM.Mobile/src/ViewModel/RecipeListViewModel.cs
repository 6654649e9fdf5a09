/*
 * Shows the recipes of one category chosen on the category page. OnNavigationStarted reads the
 * title, category name and key from the navigation dictionary and empties the list.
 * OnPageAppearing then fetches recipes for that key and swaps them in, and a tap on a recipe opens
 * ArticleDetailsViewModel with its id.
 */
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class RecipeListViewModel : BaseRalrenorViewModel
    {
        #region Fields  

        /// <summary>
        /// Used only as the query key in OnPageAppearing; it is not bound to the view.
        /// </summary>
        private string _selectedCategoryKey;
        private string _title;
        private string _selectedCategory;
        private List<ContentThumbnail> _contentArticles;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the title
        /// </summary>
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
        /// Gets or sets the Clicked article category
        /// </summary>
        public string SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
            }
        }


        /// <summary>
        /// The setter raises no change notification, so updates go through Set, which assigns the
        /// field and notifies in one step.
        /// </summary>
        public List<ContentThumbnail> ContentArticles
        {
            get => _contentArticles;
            set => _contentArticles = value;
        }

        /// <summary>
        /// Command to view article details
        /// </summary>
        public ExclusiveRelayCommand<ContentThumbnail> ViewArticleDetailsCommand { get; private set; }
        #endregion

        #region Constructor
        public RecipeListViewModel()
        {
            ContentArticles = new List<ContentThumbnail>();
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<ContentThumbnail>(GoToArticleDetails);
        }
        #endregion

        #region Life Cycle Methods
        public override void OnNavigationStarted(object parameters)
        {
            // Any other parameter type leaves the previous title, category and key in place; a
            // dictionary must hold all three keys or the indexer throws KeyNotFoundException.
            if (parameters is Dictionary<string, string>)
            {
                var castedParam = parameters as Dictionary<string, string>;
                Title = castedParam["Title"];
                SelectedCategory = castedParam["SelectedCategory"];
                _selectedCategoryKey = castedParam["SelectedCategoryKey"];
            }
            // Clears the old category's recipes before the new ones load, with a change
            // notification.
            Set(() => ContentArticles, ref _contentArticles, new List<ContentThumbnail>());
        }

        /// <summary>
        /// Because this is async void, the caller cannot await or catch it, so every failure is
        /// handled inside the try.
        /// </summary>
        public async override void OnPageAppearing()
        {
            base.OnPageAppearing();
            try
            {
                // If OnNavigationStarted never received a key, the service is called with null.
                var recipeList = await ContentSelectorService.GetRecipesBasedOnCategory(_selectedCategoryKey);
                // A null or empty result keeps the empty list set during navigation.
                if (recipeList != null && recipeList.Any())
                {
                    Set(() => ContentArticles, ref _contentArticles, recipeList.ToList());
                }
            }
            catch (Exception e)
            {
                LogError("ERROR: Unable to get content", e);
            }
            finally
            {
                // IsReady turns true whether the fetch succeeded, failed or found nothing.
                IsReady = true;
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
            // Null taps are ignored; the details page receives only the article Id.
            if (article != null)
            {
                navigationService.NavigateTo<ArticleDetailsViewModel>(article.Id);
            }
        }
        #endregion 
    }
}
