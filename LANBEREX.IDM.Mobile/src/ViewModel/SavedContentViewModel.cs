/*
 * Lists the saved-content groups loaded from the setting service and opens the chosen one. Each
 * appearance reloads the list and sets AreBookmarksAvailable from whether it has any items. A
 * selection goes to the data report list when its title equals the data report resource text, and
 * otherwise to SavedContentDetailViewModel.
 */
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class SavedContentViewModel : BaseSettingsViewModel
    {
        #region Fields  
        private readonly ISettingService _settingService;
        private ObservableCollection<SavedContent> _contenteSource;

        private bool _areBookmarksAvailable;
        #endregion

        #region Properties
        /// <summary>
        /// Get and set the saved content list.
        /// </summary>
        public ObservableCollection<SavedContent> ContenteSource
        {
            get => _contenteSource;
            set
            {
                _contenteSource = value;
                RaisePropertyChanged(nameof(ContenteSource));
            }
        }

        public bool AreBookmarksAvailable
        {
            get => _areBookmarksAvailable;
            set
            {
                _areBookmarksAvailable = value;
                RaisePropertyChanged(nameof(AreBookmarksAvailable));
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification, set once in the constructor from
        /// resources.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Command to get selected saved content name.
        /// </summary>
        public RelayCommand<SavedContent> SelectedContentCommand { get; private set; }
        #endregion

        #region Constructor
        public SavedContentViewModel(ISettingService settingService)
        {
            _settingService = settingService;
            Title = AppResources.SavedContentTitle;         
            // The false argument is MvvmLight's keepTargetAlive, so the command holds only a weak
            // reference to this handler's target.
            SelectedContentCommand = new RelayCommand<SavedContent>(GotoSelectedContent, false);
        }
        #endregion

        private void GotoSelectedContent(SavedContent savedContent)
        {
            // Routing depends on an exact, case-sensitive match with the localized resource text;
            // any other title opens the detail page.
            if (savedContent.Title == AppResources.SavedContentDataReportText)
            {
                navigationService.NavigateTo<DataReportListViewModel>(savedContent);
            }
            else
            {
                navigationService.NavigateTo<SavedContentDetailViewModel>(savedContent);
            }           
        }

        public async override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Reloaded on every appearance, replacing the previous collection; as async void, the
            // caller does not wait for it.
            ContenteSource = await _settingService.GetSavedContentList();
            AreBookmarksAvailable = ContenteSource.Any();
        }
    }
}
