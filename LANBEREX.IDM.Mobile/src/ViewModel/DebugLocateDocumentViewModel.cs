/*
 * Backs a debug screen that looks up a stored document by id and shows its JSON text.
 * FindDocumentCommand runs FindDocument, which clears DocumentContent, asks the repository service
 * for the JSON, and then publishes either that JSON or a not-found message through Set.
 */
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DebugLocateDocumentViewModel : BaseSettingsViewModel
    {
        public ExclusiveRelayCommand<string> FindDocumentCommand { get; set; }
        private readonly IRepositoryService repositoryService;
        public string Title { get; set; }
        public string _documentContent;

        public DebugLocateDocumentViewModel(IRepositoryService repositoryService)
        {
            FindDocumentCommand = new ExclusiveRelayCommand<string>(FindDocument);
            Title = Resources.Bundles.AppResources.DebugLocateDocumentTitle;
            this.repositoryService = repositoryService;
        }

        public string DocumentContent => _documentContent;

        private void FindDocument(string documentId)
        {
            // Resetting to null first means the final Set always changes the value from null, even
            // when the same text is found again.
            Set(() => DocumentContent, ref _documentContent, null);
            string result = null;
            // A null or empty id skips the repository call and falls through to the not-found
            // message.
            if (!string.IsNullOrEmpty(documentId))
            {
                result = repositoryService.GetJson(documentId);
            }
            // A skipped lookup and a null from GetJson end the same way; for example, an empty id
            // yields the message with nothing after "id ".
            if (result == null)
            {
                result = "Couldn't find document with id " + documentId;
            }
            Set(() => DocumentContent, ref _documentContent, result);
        }
    }
}
