/*
 * Lets the user pick a region before signing in or up. On navigation, it copies the configured
 * regions sorted by display name and preselects the region suggested by ConfigBuilder, if there is
 * one. Choosing a region rebuilds the shown list with matching entries highlighted and moved to
 * the top, reveals the auth controls and records a user property. The sign-up and sign-in commands
 * store the new-user flag and request the region's supported locales. When a locale choice is
 * reported through LocaleSelected, a new user goes to the legal page and a returning user goes to
 * the auth page, and the choice is persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CsvHelper.Configuration;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class RegionSelectionViewModel : Landing.LandingViewModelBase
    {
        List<RegionSelection> _regionList;
        /// <summary>
        /// Holds the full sorted list, which every selection rebuilds RegionList from.
        /// </summary>
        List<RegionSelection> IntialRegionList;
        public List<RegionSelection> RegionList
        {
            get => _regionList;
            private set
            {
                _regionList = value;
                RaisePropertyChanged(nameof(RegionList));
            }
        }

        bool _showAuthbutton;
        public bool ShouldShowAuthControl
        {
            get => _showAuthbutton;
            private set
            {
                _showAuthbutton = value;
                RaisePropertyChanged(nameof(ShouldShowAuthControl));
            }
        }

        RegionSelection _selectedRegion;
        public RegionSelection SelectedRegion
        {
            get => _selectedRegion;
            private set
            {
                // Callers must pass a non-null region, because its Country is read below;
                // SetRegion checks this.
                _selectedRegion = value;

                ShouldShowAuthControl = true;
                RaisePropertyChanged(nameof(SelectedRegion));
                List<RegionSelection> tempList = new List<RegionSelection>();

                foreach (RegionSelection list in IntialRegionList)
                {
                    // Null entries are left out of the rebuilt list.
                    if (list != null)
                    {
                        // An entry matches when it has the same Country and IsFastCI is false.
                        // Matches are inserted at index 0, so several of them appear in reverse
                        // order. Example: sorted [A US, B UK, C US] with US selected gives [C, A,
                        // B].
                        if (list.Country == _selectedRegion.Country && list.IsFastCI == false)
                        {
                            list.IsSelected = true;
                            list.BackgroundColor = (Color)Application.Current.Resources["Gray12Color"]; //selected item highlights the current item
                            tempList.Insert(0, list);
                        }
                        else
                        {
                            list.BackgroundColor = Color.Transparent;
                            list.IsSelected = false;
                            tempList.Add(list);
                        }
                    }
                }
                // A new list instance is assigned so the setter raises a change notification; the
                // entries themselves are the same objects, updated in place.
                RegionList = tempList; //reload the list to update the selected background color

            }

        }

        bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public ExclusiveRelayCommand<RegionSelection> RegionSelectedCommand { get; private set; }

        AuthModel authModel = new AuthModel();
        public ExclusiveAsyncCommand SignupCommand { get; private set; }

        public ExclusiveAsyncCommand SigninCommand { get; private set; }

        public RegionSelectionViewModel()
        {
            RegionSelectedCommand = new ExclusiveRelayCommand<RegionSelection>(OnRegionSelected);
            SignupCommand = new ExclusiveAsyncCommand(t => OnClickAuthItemAsync(true));
            SigninCommand = new ExclusiveAsyncCommand(t => OnClickAuthItemAsync(false));
        }

        public async override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            navigationService.RemovePage<WelcomePageViewModel>();

            // The list is copied before sorting, so ConfigBuilder's own list keeps its order. The
            // null-tolerant key lets null entries sort first, and both fields start out
            // referencing the same list.
            IntialRegionList = RegionList = new List<RegionSelection>(ConfigBuilder.RegionList).OrderBy(x => x?.DisplayName).ToList();
            // OnNavigationStarted is async void, so the base call and page removal happen before
            // this await, and the analytics entry only afterwards.
            await SetDefaultRegion();

            AmplitudeService.SaveAmplitudeEntry("Region Selection Page - View", null, "", false);
        }

        private async Task SetDefaultRegion()
        {
            IsReady = false;
            RegionSelection suggestedSelection = null;
            var suggestion = await ConfigBuilder.GetSuggestedRegion();
            if (suggestion != null)
            {
                // Only a successful suggestion is used, matched by Country to the first such entry
                // in sorted order.
                if (suggestion.Status == RegionSuggestionResult.RegionSuggestionStatus.Success)
                {
                    foreach (var region in RegionList)
                    {
                        if (region != null && region.Country == suggestion.Suggestion.Country)
                        {
                            suggestedSelection = region;
                            break;
                        }
                    }
                }
            }

            // A region the user picked while the suggestion was loading is not overwritten.
            if (SelectedRegion == null)
            {
                SetRegion(suggestedSelection);
            }
            IsReady = true;
        }

        private void OnRegionSelected(RegionSelection regionSelection)
        {
            SetRegion(regionSelection);
        }
        
        private void SetRegion(RegionSelection regionSelection)
        {
            if (regionSelection == null)
            {
                return;
            }
            
            // If the first selection arrives while loading is still under way, the loading state
            // is cleared early.
            if (SelectedRegion == null && !IsReady)
            {
                IsReady = true;
            }
            
            SelectedRegion = regionSelection;
            EventLogService.SetUserProperty("selected_region", SelectedRegion.Country);
        }

        private async Task OnClickAuthItemAsync(bool isNewUser)
        {
            authModel.IsNewUser = isNewUser;
            SupportedLocales = SupportedLocales;
            // The auth buttons appear only after a region is chosen, because ShouldShowAuthControl
            // is set true solely in the SelectedRegion setter.
            await GetSupportedLocalesAsync(isNewUser, SelectedRegion);

            var analyticsDictionary = new Dictionary<string, string>();
            analyticsDictionary.Add("Region", SelectedRegion.Country);
            AmplitudeService.SaveAmplitudeEntry("Region Selection Page - Region Selected", analyticsDictionary, "", true);
        }

        protected override void LocaleSelected(bool value)
        {
            base.LocaleSelected(value);
            OnLocaleSelected(value);
        }

        private void OnLocaleSelected(bool isLocaleSelected)
        {
            if (isLocaleSelected)
            {
                // The locales are copied into the AuthModel before navigation, so the next page
                // receives them.
                authModel.SupportedLocales = SupportedLocales;
                RepoService.SelectedCountry = ConfigBuilder.SelectedCountry;

                if (authModel.IsNewUser)
                {
                    navigationService.NavigateTo<LegalPageViewModel>(authModel);
                }
                else
                {
                    navigationService.NavigateTo<AuthViewModel>(authModel);
                }

                // The persisted flag is set only after navigation has been requested.
                LocalPreferences.Set(IsLocaleSelectedKey, true);
            }
            else
            {
                // Clearing the country as well leaves no selection from this attempt.
                LocalPreferences.Set(IsLocaleSelectedKey, false);
                RepoService.SelectedCountry = null;
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
        }

    }
}
