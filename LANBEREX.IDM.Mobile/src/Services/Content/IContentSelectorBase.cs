/*
 * Contract for one content selector flavor. It receives the loaded online and offline content
 * pools together with the user's log, and updates single items from a repo change or a document
 * id. It also logs displays, saves the last displayed content, and can clear its queue or reset
 * its state.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using GalaSoft.MvvmLight.Ioc;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.IDM.Mobile.Model.Content;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IContentSelectorBase
    {
        Task OnPoolLoaded(ContentPool pool, ContentPool offlinePool, ContentItemLog log);

        Task ClearQueue();

        Task<bool> UpdateChangedItem(RepoChange change);

        Task<bool> UpdateChangedItem(string documentId);

        /// <summary>
        /// Selector flavor name.
        /// </summary>
        string Flavor { get; }

        Task LogContentDisplay(
            ContentItem item,
            LANBEREX.Docstore.Models.IdmUser user,
            ContentItemLog log);

        Task SaveLastDisplayedState(IDisplayedContent content);

        Task ResetState();
    }
}
