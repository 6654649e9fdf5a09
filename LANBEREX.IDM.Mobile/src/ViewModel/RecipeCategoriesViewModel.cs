/*
 * Loads recipe categories from the content service each time the page appears and turns them into
 * tappable list items. GetRecipeCategories fetches a dictionary keyed by category key and keeps it
 * in CategoriesKeyValue. It then copies each entry into a BDCategory in Categories, the collection
 * the view binds to. A tap runs CategoryTappedCommand, which passes the page title and the tapped
 * category's key and display name to RecipeListViewModel as navigation parameters.
 */
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class RecipeCategoriesViewModel : BaseRalrenorViewModel
    {
        #region Fields  

        private string _title;
        private bool _isCategoryListEmpty;
        /// <summary>
        /// Raw lookup result from the last load, keyed by category key; it is replaced on every
        /// load, so it matches Categories until the next fetch.
        /// </summary>
        private Dictionary<string, ReferenceLookupValue> _categoriesKeyValue;
        private ObservableCollection<BDCategory> _categories;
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
        /// Gets or sets the status of category list
        /// </summary>
        public bool IsCategoryListEmpty
        {
            get => _isCategoryListEmpty;
            set
            {
                _isCategoryListEmpty = value;
                RaisePropertyChanged(nameof(IsCategoryListEmpty));
            }
        }


        /// <summary>
        /// Gets or sets the categories from contentful mapped with category key
        /// </summary>
        public Dictionary<string, ReferenceLookupValue> CategoriesKeyValue
        {
            get => _categoriesKeyValue;
            set
            {
                _categoriesKeyValue = value;
                RaisePropertyChanged(nameof(CategoriesKeyValue));
            }
        }


        /// <summary>
        /// Gets or sets the categories
        /// </summary>
        public ObservableCollection<BDCategory> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }

        /// <summary>
        /// Command on tapping of category
        /// </summary>
        public ExclusiveRelayCommand<BDCategory> CategoryTappedCommand { get; private set; }


        #endregion

        #region Constructor
        public RecipeCategoriesViewModel()
        {
            // Both collections exist before the first load, so GetRecipeCategories can clear
            // Categories without a null check.
            Categories = new ObservableCollection<BDCategory>();
            CategoriesKeyValue = new Dictionary<string, ReferenceLookupValue>();
            CategoryTappedCommand = new ExclusiveRelayCommand<BDCategory>(CategoryTappedAction);
        }
        #endregion

        #region Life Cycle Methods
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // The load is not awaited, so appearing is not blocked; failures surface only through
            // this continuation, which logs them.
            Common.Mobile.Core.TaskExtensions.ContinueWithExceptionHandler(GetRecipeCategories(), exception =>
            {
                if (exception != null)
                {
                    LogError("Error occured while getting Recipe category list", exception);
                }
            });
        }
        #endregion

        #region Private Methods

        private async Task GetRecipeCategories()
        {
            // Both are cleared first so a page that appears again does not show duplicates; the
            // null-conditional covers an earlier load that returned null.
            CategoriesKeyValue?.Clear();
            Categories.Clear();
            // The reference key selects which lookup set the service returns; the whole dictionary
            // is replaced, not merged.
            CategoriesKeyValue = await ContentService.GetRecipeCategoriesByReferenceKey("recipeCategory");
            if (CategoriesKeyValue != null)
            {
                // Dictionary order decides list order; each entry's key becomes CategoryKey and
                // its value supplies id, label, language and image.
                foreach (var category in CategoriesKeyValue)
                {
                    Categories.Add(new BDCategory()
                    {
                        DocId = category.Value.DocId,
                        DisplayName = category.Value.ValueString,
                        Language = category.Value.Language,
                        CategoryKey = category.Key,
                        ImageUrl = category.Value.ImageUrl
                    });
                }
                // Reached only for a non-null result, where zero entries sets the flag true; a
                // null result leaves Categories empty and the flag at its previous value.
                IsCategoryListEmpty = Categories.Any() ? false : true;
            }
        }

        private void CategoryTappedAction(BDCategory tappedCategory)
        {
            try
            {
                if (tappedCategory != null)
                {
                    // These keys must match what RecipeListViewModel.OnNavigationStarted reads: it
                    // indexes all three, so dropping one would throw there.
                    var parameters = new Dictionary<string, string>
                    {
                        { "Title", Title },
                        { "SelectedCategoryKey", tappedCategory.CategoryKey },
                        { "SelectedCategory", tappedCategory.DisplayName },
                    };
                    navigationService.NavigateTo<RecipeListViewModel>(parameters);
                }
            }
            catch (Exception e)
            {
                // Navigation errors are logged and swallowed, so the category page stays open.
                LogError($"Unable to navigate to ContentList Page ", e);
            }
        }
        #endregion
    }
}
