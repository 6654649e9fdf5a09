/*
 * Loads the question-and-answer categories each time the page appears and turns each lookup entry
 * into a BDCategory keyed by its dictionary key. After loading, it sets the empty-state flag from
 * the result. A tap sends the category key and display name to the list page. Load failures are
 * logged through ContinueWithExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Lists the question-and-answer categories and flags when there are none.
    /// </summary>
    public class QnADiabetesCategoriesViewModel : BaseRalrenorViewModel
    {
        /// <summary>
        /// Starts false, so the empty state is not shown before the first load finishes.
        /// </summary>
        bool _isCategoryListEmpty = false;
        public bool IsCategoryListEmpty
        {
            get { return _isCategoryListEmpty; }
            set
            {
                _isCategoryListEmpty = value;
                RaisePropertyChanged(nameof(IsCategoryListEmpty));
            }
        }

        private ObservableCollection<BDCategory> _categories;
        public ObservableCollection<BDCategory> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }

        public ExclusiveRelayCommand<BDCategory> CategoryTappedCommand { get; private set; }

        public QnADiabetesCategoriesViewModel()
        {
            // The collection is created once and afterwards cleared and refilled in place, so
            // bindings keep the same instance.
            Categories = new ObservableCollection<BDCategory>();
            CategoryTappedCommand = new ExclusiveRelayCommand<BDCategory>(CategoryTappedAction);
        }

        /// <inheritdoc />
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // If the load throws, the error is logged and IsCategoryListEmpty keeps its previous
            // value, even though the list may already be cleared.
            GetQnACategories().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Error getting diabates Q&A bdCategory list ", exception);
                }
            });
        }

        async Task GetQnACategories()
        {
            // The list is cleared before loading so repeated appearances do not add duplicates.
            Categories.Clear();

            // Each entry's key is the category key, and its value supplies the document id,
            // language, name and image.
            Dictionary<string, ReferenceLookupValue> resultList = await ContentService.GetQnACategories();

            if (resultList != null)
            {
                foreach(var entry in resultList) {
                    // A missing image falls back to "placeholder_large", and the dictionary key
                    // becomes CategoryKey, which is later sent on tap.
                    Categories.Add(new BDCategory()
                    {
                        DocId = entry.Value.DocId,
                        Language = entry.Value.Language,
                        DisplayName = entry.Value.ValueString,
                        ImageUrl = entry.Value.ImageUrl??"placeholder_large",
                        CategoryKey = entry.Key
                    });
                }
            }

            await Task.Delay(100);
            // With a null or empty result, the empty state is shown.
            IsCategoryListEmpty = !Categories.Any();
        }

        public void CategoryTappedAction(BDCategory tappedCategory)
        {
            // Taps on null or keyless categories are ignored.
            if (tappedCategory == null || string.IsNullOrEmpty(tappedCategory.CategoryKey))
            {
                return;
            }

            // The keys "category" and "subtitle" must match what the list page reads on
            // navigation.
            var parameters = new Dictionary<String, String>
                        {
                            {"category", tappedCategory.CategoryKey},
                            {"subtitle", tappedCategory.DisplayName??String.Empty}
                        };
            // A null display name is sent as an empty subtitle, so the list page always finds both
            // keys.
            navigationService.NavigateTo<QnADiabetesListViewModel>(parameters);
        }
    }
}
