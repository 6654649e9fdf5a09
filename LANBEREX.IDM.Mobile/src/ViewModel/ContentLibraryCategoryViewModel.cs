/*
 * Loads the content-library categories when the page is navigated to and turns each returned
 * key/value pair into a BDCategory row for the list. OnNavigationStarted takes an optional string
 * title and then awaits GetCategoryList. GetCategoryList clears both collections, replaces
 * CategoriesKeyValue with the service result and rebuilds Categories from it. A tap runs
 * CategoryTappedCommand, whose CategorySelected passes the title, the category key and its display
 * name to ContentListViewModel as a string dictionary. Failures in loading or in navigating are
 * logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Services.Content;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class ContentLibraryCategoryViewModel : BaseRalrenorViewModel
    {
        #region Fields
        private string _title;
        private bool _isCategoryListEmpty;
        /// <summary>
        /// Maps each category key to its lookup value; replaced as a whole on every load, not
        /// merged.
        /// </summary>
        private Dictionary<string, ReferenceLookupValue> _categoriesKeyValue;
        /// <summary>
        /// The same collection instance is reused: GetCategoryList clears and refills it, so bound
        /// lists get item-level change events.
        /// </summary>
        private ObservableCollection<BDCategory> _categories;
        #endregion

        #region Properties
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

        public bool IsCategoryListEmpty
        {
            get
            {
                return _isCategoryListEmpty;
            }
            set
            {
                _isCategoryListEmpty = value;
                RaisePropertyChanged(nameof(IsCategoryListEmpty));
            }
        }

        public Dictionary<string, ReferenceLookupValue> CategoriesKeyValue
        {
            get
            {
                return _categoriesKeyValue;
            }
            set
            {
                _categoriesKeyValue = value;
                RaisePropertyChanged(nameof(CategoriesKeyValue));
            }
        }

        public ObservableCollection<BDCategory> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }

        public ExclusiveRelayCommand<object> CategoryTappedCommand { get; private set; }
        #endregion

        /// <summary>
        /// Both collections exist before the first load, so the Clear calls in GetCategoryList
        /// never run on null.
        /// </summary>
        public ContentLibraryCategoryViewModel()
        {
            Categories = new ObservableCollection<BDCategory>();
            CategoriesKeyValue = new Dictionary<string, ReferenceLookupValue>();
            CategoryTappedCommand = new ExclusiveRelayCommand<object>(CategorySelected);
        }
        /// <summary>
        /// async void: navigation returns before the categories load. Title changes only when the
        /// parameter is a string, and any other parameter keeps the previous title.
        /// </summary>
        public async override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            if (parameters is string)
            {
                Title = parameters as string;
            }
            await GetCategoryList();
        }
        /// <summary>
        /// The three keys match what ContentListViewModel.OnNavigationStarted reads by indexer. A
        /// missing key throws there. A tap with anything other than a BDCategory does nothing.
        /// </summary>
        private void CategorySelected(object tappedCategory)
        {
            try
            {
                if (tappedCategory is BDCategory)
                {
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add(nameof(ContentListViewModel.Title), Title);
                    parameter.Add("SelectedCategoryKey", (tappedCategory as BDCategory).CategoryKey);
                    parameter.Add(nameof(ContentListViewModel.SelectedCategory), (tappedCategory as BDCategory).DisplayName);
                    navigationService.NavigateTo<ContentListViewModel>(parameter);
                }
            }
            catch (Exception exception)
            {
                LogError("Unable to navigate to ContentList Page ", exception);
            }
        }
        private async Task GetCategoryList()
        {
            try
            {
                // The old dictionary instance is emptied before the reference is replaced, so
                // anything still holding it sees it empty.
                CategoriesKeyValue.Clear();
                Categories.Clear();
                CategoriesKeyValue = await ContentService.GetCategoriesFromReferenceKey();
                foreach (var category in CategoriesKeyValue)
                {
                    // A null ImageUrl becomes "placeholder_large". Rows are added in the
                    // dictionary's enumeration order, and each row keeps its dictionary key as
                    // CategoryKey.
                    Categories.Add(new BDCategory
                    {
                        DocId = category.Value.DocId,
                        Language = category.Value.Language,
                        DisplayName = category.Value.ValueString,
                        ImageUrl = category.Value.ImageUrl ?? "placeholder_large",
                        CategoryKey = category.Key
                    });
                }
                await Task.Delay(100);
                // Set only after the rows are built. If the service throws, the flag keeps its
                // previous value while the collections stay cleared.
                IsCategoryListEmpty = (Categories.Any()) ? false : true;
            }
            catch (Exception exception)
            {
                LogError("Unable to get category list ", exception);
            }
        }
    }
}
