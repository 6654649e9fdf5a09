using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using GalaSoft.MvvmLight.Views;

namespace LANBEREX.IDM.Mobile.Services
{
    /// <summary>
    /// Extends MVVM Light navigation with view-model keyed pages, modals and page results.
    /// </summary>
    public interface IBDNavigationService : INavigationService
    {
        List<Type> RootPages { get; }

        /// <summary>
        /// Navigate to a given page key
        /// </summary>
        /// <param name="pageKey"></param>
        /// <param name="parameters"></param>
        /// <param name="animate"></param>
        /// <param name="allowSameNavigation"></param>
        void NavigateTo(string pageKey, object parameters = null, bool animate = true, bool allowSameNavigation = false);

        /// <summary>
        /// Navigate To View with event Parameters
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="parameters"></param>
        /// <param name="animate"></param>
        /// <param name="allowSameNavigation"></param>
        void NavigateTo<TViewModel>(object parameters = null, bool animate = true,
            bool allowSameNavigation = false);

        /// <summary>
        /// Navigate to View with event Parameters
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="eventParameters"></param>
        /// <param name="animate"></param>
        void NavigateTo<TViewModel>(Action<object, EventArgs> eventParameters, bool animate = false);

        /// <summary>
        /// The returned task completes with the result the target page supplies.
        /// </summary>
        Task<TResult> NavigateToForResult<TViewModel, TResult>(object parameters = null, bool animate = true);

        /// <summary>
        /// Navigate to a modal page with a given viewmodel
        /// </summary>
        /// <param name="parameters"></param>
        void NavigateToModal<TViewModel>(object parameters = null);

        /// <summary>
        /// Navigate to a modal page with a given page key
        /// </summary>
        /// <param name="pageKey"></param>
        /// <param name="parameters"></param>
        void NavigateToModal(string pageKey, object parameters = null);

        /// <summary>
        /// Completes with the choice the user makes in an OK/Cancel modal.
        /// </summary>
        Task<ModalResultMessage> NavigateToModalForResult<TViewModel>(OkCancelModalViewModal.OkCancelModalVmParameter param) where TViewModel : OkCancelModalViewModal;

        /// <summary>
        /// Completes with the choice the user makes in an alert modal.
        /// </summary>
        Task<ModalResultMessage> NavigateToAlertModalForResult<TViewModel>(BaseBDAlertModalViewModel.BaseBDAlertModalVMParameter param) where TViewModel : BaseBDAlertModalViewModel;

        /// <summary>
        /// Remove a page from the current navigation stack
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        void RemovePage<TViewModel>();

        /// <summary>
        /// Remove a page from the current navigation stack
        /// </summary>
        /// <param name="pageKey"></param>
        void RemovePage(string pageKey);

        /// <summary>
        /// Go back from a modal page
        /// </summary>
        void GoBackModal(ToastableMessage message = null);

        /// <summary>
        /// Goes back to the root view on the navigation stack
        /// </summary>
        void GoBackToRoot(bool animate = true);

        /// <summary>
        /// Closes all the modal pages
        /// </summary>
        void CloseAllModalPages(bool animate = true);

        /// <summary>
        /// Open a link in an empty webpage
        /// </summary>
        /// <param name="url"></param>
        void NavigateToWeb(string url);

        /// <summary>
        /// Get the key for a given page
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        string GetKey<TViewModel>();

        /// <summary>
        /// Non-generic form of GetKey, used when the page type is only known at run time.
        /// </summary>
        string GetKey(Type type);

        /// <summary>
        /// Pages must be registered here before they can be reached by key or view-model type.
        /// </summary>
        void RegisterPage<TViewModel, TPage>() where TViewModel : class;

        /// <summary>
        /// Resets to the home page first, so the target opens with home beneath it.
        /// </summary>
        void PopToHomeThenNavigateTo<TViewModel>(object parameters = null, bool animate = true);

        /// <summary>
        /// Returns the view model of the page currently shown.
        /// </summary>
        BaseBDViewModel GetCurrentViewModel();
    }
}
