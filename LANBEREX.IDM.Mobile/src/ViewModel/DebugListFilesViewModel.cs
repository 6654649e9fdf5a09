/*
 * Lists the files in internal storage for a debug screen, fetched once through the storage service
 * when the view model is built and exposed read-only through Files.
 */
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DebugListFilesViewModel : BaseSettingsViewModel
    {
        public string Title { get; set; }
        private readonly IInternalStorageService storeService;
        public string[] _files;

        public DebugListFilesViewModel(IInternalStorageService storeService)
        {
            Title = Resources.Bundles.AppResources.DebugListFiles;
            this.storeService = storeService;
            // Listing happens here in the constructor, so Files shows what existed when this view
            // model was created.
            _files = storeService.DebugListFiles(null);
        }

        public string[] Files => _files;
    }
}
