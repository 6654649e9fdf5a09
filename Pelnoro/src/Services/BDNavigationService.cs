/*
 * Maps view-model type names to page types and drives navigation across a NavigationPage stack and
 * the Rg popup stack. Most requests funnel into GoTo, which runs on the main thread. It builds the
 * page, letting its view model reroute it, then pushes it as a popup or content page and records
 * leave and view analytics. In its finally it clears the in-progress key and runs the next queued
 * BDNavigationData step. Pages must be registered under a key before they can be reached. The
 * ForResult methods register a message-queue handler, navigate, and await a TaskCompletionSource
 * that the handler completes when the destination publishes its result message.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using GalaSoft.MvvmLight.Command;
using Pelnoro.Pages;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    public class BDNavigationService : IBDNavigationService, GalaSoft.MvvmLight.Views.INavigationService
    {
        /// <summary>
        /// Static, so it is shared by every instance. It holds the key being navigated to from page
        /// creation until GoTo's finally, and GoTo drops any request for that same key while it is
        /// set. It is tested before the main-thread dispatch but assigned inside it.
        /// </summary>
        private static string _pageKeyInProgress;
        /// <summary>
        /// Keys are view-model full type names from GetKey; values are page types created with
        /// their parameterless constructor in CreatePageInstance.
        /// </summary>
        private Dictionary<string, Type> _appPages = new Dictionary<string, Type>();
        
        /// <summary>
        /// Destination types in this list replace the whole navigation stack instead of being
        /// pushed on top of it.
        /// </summary>
        private readonly List<Type> _rootPages = new List<Type>
        {
            typeof(DashboardHome),
            typeof(LearnHome),
            typeof(GoalsHome),
            typeof(RalrenorHome),
            typeof(RootPage),
            typeof(WelcomePage),
            typeof(SettingsHomePage)
        };

        private NavigationPage _mainPage;

        /// <summary>
        /// Reverse lookup returns the first key whose registered type equals the current page's
        /// type, or null when nothing matches or there is no current page.
        /// </summary>
        public string CurrentPageKey => _appPages.FirstOrDefault(entry => entry.Value == _mainPage?.CurrentPage?.GetType()).Key;

        public List<Type> RootPages => _rootPages;

        public BDNavigationService(NavigationPage mainPage)
        {
            _mainPage = mainPage;
        }

        /// <summary>
        /// Reads through the current page, so it throws if the main page has no current page.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                return _mainPage.CurrentPage.Navigation;
            }
        }

        public void RegisterPage<TViewModel, TPage>() where TViewModel : class
        {
            var vmKey = GetKey<TViewModel>();
            RegisterPage(vmKey, typeof(TPage));
        }

        /// <summary>
        /// A key that is already registered keeps its first page type, and later registrations for
        /// it are ignored.
        /// </summary>
        public void RegisterPage(string pageKey, Type pageClass)
        {
            if (!_appPages.ContainsKey(pageKey))
            {
                _appPages.Add(pageKey, pageClass);
            }
        }

        /// <summary>
        /// allowSameNavigation lets a content page be pushed even when the current page already has
        /// the destination type.
        /// </summary>
        public void NavigateTo<TViewModel>(object parameters = null, bool animate = true, bool allowSameNavigation = false)
        {
            var vmKey = GetKey<TViewModel>();
            NavigateTo(vmKey, parameters, animate, allowSameNavigation);
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameters)
        {
            NavigateTo(pageKey, parameters, true);
        }

        public void NavigateTo(string pageKey, object parameters, bool animate, bool allowSameNavigation = false)
        {
            GoTo(pageKey, parameters, animate, null, allowSameNavigation);
        }

        public void NavigateToModal<TViewModel>(object parameters = null)
        {
            var vmKey = GetKey<TViewModel>();
            NavigateToModal(vmKey, parameters);
        }

        /// <summary>
        /// Uses the same path as NavigateTo with animation on. Whether the page appears as a popup
        /// depends only on the registered page type deriving from BDPopupPage.
        /// </summary>
        public void NavigateToModal(string pageKey, object parameters = null)
        {
            GoTo(pageKey, parameters, true);
        }

        /// <summary>
        /// navStack is a queue of follow-up steps. Each step runs only after the previous GoTo's
        /// finally, so steps happen one at a time and in order.
        /// </summary>
        private void GoTo(string pageKey, object parameters, bool animate = true, List<BDNavigationData> navStack = null, bool allowSameNavigation = false)
        {
            if (pageKey == _pageKeyInProgress)
            {
                return;
            }
            // The work is posted to the UI thread and the caller returns before navigation
            // happens. Exceptions inside are logged by the catch below, not raised to the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Captured before the new page is built, so it reflects the popup that was on
                    // top when navigation began.
                    var currentPopupPage = PopupNavigation.Instance.PopupStack.LastOrDefault();

                    // Runs while the old page or popup is still current, so the leave event and
                    // its viewing time belong to the page being left.
                    HandlePageExitAnalytics();

                    // When the destination's view model reroutes, a non-null reroute parameter
                    // replaces the caller's parameters. A null one keeps them.
                    var (destinationPage, retroEnrollParam) = await CreatePageInstance(pageKey);
                    if (retroEnrollParam != null)
                    {
                        parameters = retroEnrollParam;
                    }
                    var destinationPageType = destinationPage?.GetType();

                    var currentPageName = _mainPage?.CurrentPage?.GetType()?.ToString();
                    if (destinationPage != null)
                    {
                        _pageKeyInProgress = pageKey;
                        // Popup destinations are pushed only when the top popup has a different
                        // type. If the top popup already has that type, nothing is pushed and its
                        // view model just receives OnNavigationStarted with the new parameters.
                        if (destinationPageType.IsSubClassOrSameTypeAs<BDPopupPage>())
                        {
                            // currentPopupPage is not popup and current popup type is not same as new popup type
                            if (currentPopupPage == null || destinationPageType != currentPopupPage.GetType())
                            {
                                // retroEnroll
                                if (destinationPage is BDPopupPage currentBDPopupPage && currentBDPopupPage.ViewModel != null)
                                {
                                    // The view model gets its parameters before the popup is
                                    // pushed, so it can prepare content before the popup appears.
                                    currentBDPopupPage.ViewModel.OnNavigationStarted(parameters);
                                }                                
                                
                                (PopupNavigation.Instance.PopupStack.FirstOrDefault() as BDPopupPage)?.PageDisappeared();

                                // remove popups of the destination type, and SiteRotationPopup when opening LogDataPopup
                                List<PopupPage> popupPagesToRemove = new List<PopupPage>();
                                // Matches are collected first and removed afterwards, so the popup
                                // stack is not changed while it is being enumerated. Opening
                                // LogDataPopup also clears any SiteRotationPopup.
                                foreach (var popupPageEntry in PopupNavigation.Instance.PopupStack)
                                {
                                    if (popupPageEntry.GetType() == destinationPageType
                                        || (destinationPageType == typeof(LogDataPopup)
                                            && popupPageEntry.GetType() == typeof(SiteRotationPopup)))
                                    {
                                        popupPagesToRemove.Add(popupPageEntry);
                                    }
                                }
                                foreach (var popupPage in popupPagesToRemove)
                                {
                                    // Each removal is animated and awaited in turn before the push
                                    // below.
                                    await PopupNavigation.Instance.RemovePageAsync(popupPage, true);
                                }

                                await PopupNavigation.Instance.PushAsync(destinationPage as PopupPage, animate);
                            }
                            else
                            {
                                (currentPopupPage as BDPopupPage).ViewModel.OnNavigationStarted(parameters);
                            }
                        }
                        else if (_mainPage.CurrentPage == null 
                            || destinationPageType != _mainPage.CurrentPage.GetType()
                            || allowSameNavigation)
                        {
                            // Content pages are pushed only when there is no current page, the
                            // type differs from the current one, or allowSameNavigation is set. In
                            // each of those cases the view model is handed its parameters before
                            // the push.
                            if (destinationPage is BDContentPage currentBDContentPage && currentBDContentPage.ViewModel != null)
                            {
                                // If the page navigation is instant then set it now before navigation
                                currentBDContentPage.ViewModel.OnNavigationStarted(parameters);
                            }
                            // Root destinations are inserted below the bottom page, then
                            // everything above them is popped without animation. For example, a
                            // stack [RootPage, A, B] going to LearnHome becomes [LearnHome,
                            // RootPage, A, B] and then [LearnHome].
                            if (RootPages.Contains(destinationPage.GetType()))
                            {
                                var pages = Navigation.NavigationStack.ToList();
                                Navigation.InsertPageBefore(destinationPage, pages[0]);
                                await Navigation.PopToRootAsync(false);
                            }
                            else
                            {
                                await Navigation.PushAsync(destinationPage, animate);
                            }
                        }

                        // Inserts a space before each capital letter that is not at the start of a
                        // word, so "DashboardHome" becomes "Dashboard Home" and "LogDataPopup"
                        // becomes "Log Data Popup".
                        var _pageName = Regex.Replace(destinationPage.GetType().Name, @"(\B[A-Z])", @" $1");
                        var eventProperties = null as Dictionary<string, string>;
                        // This view event is sent whenever a page was created, including the cases
                        // above where no push happened because the type was already showing.
                        if ((destinationPage is BDContentPage contentPage && contentPage.ViewModel != null)
                            || (destinationPage is BDPopupPage popupPageWithViewModel && popupPageWithViewModel.ViewModel != null))
                        {
                            var viewModel = (destinationPage is BDContentPage destContentPage) ? destContentPage.ViewModel:
                                 (destinationPage as BDPopupPage).ViewModel;
                            if (viewModel.LogPageView)
                            {
                                eventProperties = viewModel.PageViewEventProperties();
                                var analyticsService = IoCRegistry.Locate<IAnalyticsService>();
                                analyticsService?.TrackEventInBackground($"{_pageName} - View Page", eventProperties);
                            }
                        }
                    }
                    else if (destinationPage == null || destinationPage.GetType() != _mainPage.CurrentPage.GetType())
                    {
                        // Reached when the key is unregistered, which leaves CreatePageInstance
                        // with no page.
                        var errorHandler = IoCRegistry.Locate<IErrorHandler>();
                        errorHandler?.LogWarning(this, $"Unable to locate page with key: {pageKey}");
                    }
                }
                catch (Exception ex)
                {
                    var errorHandler = IoCRegistry.Locate<IErrorHandler>();
                    errorHandler?.LogError(this, "Error navigating", ex);
                }
                finally
                {
                    // Cleared before chaining, so the queued step below is not blocked by the key
                    // check at the top of GoTo.
                    _pageKeyInProgress = null;
                    if (navStack != null && navStack.Count > 0)
                    {
                        // The shared list is consumed in place, one entry per completed
                        // navigation. Chained steps run with allowSameNavigation false.
                        var bdNavData = navStack[0];
                        navStack.RemoveAt(0);
                        GoTo(bdNavData.PageKey, bdNavData.Param, bdNavData.Animate, navStack);
                    }
                }
            });
        }

        /// <summary>
        /// DashboardHome is a root page, so the first step resets the stack to it without
        /// animation. The queued entry then navigates to the target with the caller's parameters
        /// and animation flag.
        /// </summary>
        public void PopToHomeThenNavigateTo<TViewModel> (object parameters = null, bool animate = true)
        {
            List<BDNavigationData> navStack = new List<BDNavigationData>();
            var navData = new BDNavigationData
            {
                Animate = animate,
                Param = parameters,
                PageKey = GetKey<TViewModel>()
            };
            navStack.Add(navData);
            GoTo(GetKey<DashboardHomeViewModel>(), null, false, navStack);
        }

        public void RemovePage<TViewModel>()
        {
            var vmKey = GetKey<TViewModel>();
            RemovePage(vmKey);
        }

        /// <summary>
        /// Unknown keys do nothing. Removal happens later on the UI thread.
        /// </summary>
        public void RemovePage(string pageKey)
        {
            if (_appPages.ContainsKey(pageKey))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var pageType = _appPages[pageKey];
                    // Set in finally, so a matching page counts as found even when its removal
                    // throws. The loop then continues to the next matching page, and the popup
                    // search is skipped.
                    var found = false;
                    if (Navigation.NavigationStack != null)
                    {
                        foreach (var existingPage in Navigation.NavigationStack)
                        {
                            // The current page is never removed here, only an earlier copy of the
                            // same type.
                            if (existingPage.GetType() == pageType && existingPage != _mainPage.CurrentPage)
                            {
                                try
                                {
                                    Navigation.RemovePage(existingPage);
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    var iName = existingPage?.GetType().ToString();
                                    var errorHandler = IoCRegistry.Locate<IErrorHandler>();
                                    errorHandler?.LogWarning(this, $"Unable to remove page with key: {iName}", ex);
                                    continue;
                                }
                                finally
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                    if (!found)
                    {
                        // Popups are searched only when more than one is open, and the topmost
                        // popup is excluded, so only a popup beneath the top one can be removed.
                        if (PopupNavigation.Instance.PopupStack.Count > 1)
                        {
                            foreach (var popupPage in PopupNavigation.Instance.PopupStack)
                            {
                                if (popupPage.GetType() == pageType && popupPage != PopupNavigation.Instance.PopupStack.LastOrDefault())
                                {
                                    // Dispose current popup to avoid leaks
                                    if (popupPage is BDPopupPage destPopup)
                                    {
                                        // The popup is disposed before its removal starts. The
                                        // removal is not awaited, and a failure is only logged.
                                        destPopup.Dispose();
                                    }
                                    PopupNavigation.Instance.RemovePageAsync(popupPage, false).ContinueWithExceptionLogging("Unable to remove from popup stack");
                                    break;
                                }
                            }
                        }
                    }
                });
            }
        }

        public void GoBack()
        {
            // Any open popup takes priority, so back closes the top popup before it touches the
            // page stack.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Any())
            {
                GoBackModal();
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    HandlePageExitAnalytics();
                    // PopAsync is not awaited. Asynchronous failures are logged in the
                    // continuation, and synchronous throws are caught below.
                    Navigation.PopAsync().ContinueWith((task) => 
                    {
                        if (task?.Exception != null)
                        {
                            IoCRegistry.Locate<IErrorHandler>()?.LogWarning(this, "Unable to go back to previous page", task.Exception);
                        }
                    });
                }
                catch (Exception ex)
                {
                    IoCRegistry.Locate<IErrorHandler>()?.LogWarning(this, "Unable to navigate back", ex);
                }
            });
        }

        public void GoBackModal(ToastableMessage message = null)
        {
            if (PopupNavigation.Instance.PopupStack == null || !PopupNavigation.Instance.PopupStack.Any())
            {
                return;
            }

            // Runs on the calling thread before the dispatch, while the popup being closed is
            // still on the stack.
            HandlePageExitAnalytics();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The continuation runs on the captured UI context, so it can call page and
                    // command code. After the pop, the new top popup gets PageAppeared and the
                    // toast; with no popup left, the toast goes to the current content page if it
                    // is a BDContentPage.
                    PopupNavigation.Instance.PopAsync().ContinueWith((task) =>
                    {
                        if (task?.Exception != null)
                        {
                            IoCRegistry.Locate<IErrorHandler>()?.LogWarning(this, "Unable to pop modal page", task.Exception);
                        }
                        else
                        {
                            var popupPage = PopupNavigation.Instance.PopupStack.LastOrDefault() as BDPopupPage;
                            if (popupPage != null)
                            {
                                popupPage.PageAppeared();
                                if (message != null)
                                {
                                    popupPage.ViewModel.DisplayToastCommand.Execute(message);
                                }
                            }
                            else if (message != null && _mainPage.CurrentPage is BDContentPage)
                            {
                                (_mainPage.CurrentPage as BDContentPage).ViewModel.DisplayToastCommand.Execute(message);
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception ex)
                {
                    IoCRegistry.Locate<IErrorHandler>()?.LogWarning(this, "Unable to navigation back modal", ex);
                }
            });
        }

        /// <summary>
        /// Returns (null, null) for an unregistered key. ViewModel is read through dynamic, so a
        /// page type without that member throws at runtime, and GoTo's catch logs it. ShouldReRoute
        /// is asked once: a registered reroute key replaces the page and supplies its parameter,
        /// while an empty or unregistered one keeps the original page with a null parameter.
        /// </summary>
        private async Task<Tuple<Page, object>> CreatePageInstance(string pageKey)
        {
            Page page = null;
            object param = null;
            if (_appPages.ContainsKey(pageKey))
            {
                page = (Page)Activator.CreateInstance(_appPages[pageKey]);
                BaseBDViewModel viewModel = ((dynamic)page).ViewModel;
                if (viewModel != null)
                {
                    var result = await viewModel.ShouldReRoute();
                    if (!string.IsNullOrEmpty(result.Item1) && (_appPages.ContainsKey(result.Item1)))
                    {
                        page = (Page)Activator.CreateInstance(_appPages[result.Item1]);
                        param = result.Item2;
                    }
                }
            }
            return new Tuple<Page, object>(page, param);
        }

        /// <summary>
        /// Keys are the type's full name, so the same view model always yields the same key across
        /// RegisterPage and NavigateTo.
        /// </summary>
        public string GetKey<TViewModel>()
        {
            return typeof(TViewModel).ToString();
        }

        public string GetKey(Type type)
        {
            return type.ToString();
        }

        /// <summary>
        /// Prefers the first entry in the popup stack, and otherwise uses the current content page.
        /// The event is sent only when that view model exists, LogPageExit is not false, and
        /// LogPageView is true. Any exception is logged and swallowed, so analytics cannot stop
        /// navigation.
        /// </summary>
        protected void HandlePageExitAnalytics()
        {
            try
            {
                BaseBDViewModel currentViewModel = null;
                var popupPage = PopupNavigation.Instance.PopupStack.FirstOrDefault();
                var pageName = "";
                if (popupPage != null && popupPage is BDPopupPage bDPopupPage)
                {
                    currentViewModel = (popupPage as BDPopupPage).ViewModel;
                    pageName = Regex.Replace((popupPage as BDPopupPage).GetType().Name, @"(\B[A-Z])", @" $1");
                }
                else if (_mainPage.CurrentPage != null && _mainPage.CurrentPage is BDContentPage currentPage)
                {
                    currentViewModel = (_mainPage.CurrentPage as BDContentPage).ViewModel;
                    pageName = Regex.Replace(_mainPage.CurrentPage.GetType().Name, @"(\B[A-Z])", @" $1");
                }

                if (currentViewModel is null || currentViewModel?.LogPageExit is false)
                {
                    return;
                }

                if (currentViewModel != null && currentViewModel.LogPageView)
                {
                    var eventProperties = null as Dictionary<string, string>;

                    eventProperties = currentViewModel.PageViewEventProperties();
                    if (eventProperties == null)
                    {
                        eventProperties = new Dictionary<string, string>();
                    }
                    // Whole-second difference, for example a page loaded at Unix time 1000 and
                    // left at 1042 reports "42".
                    eventProperties["Seconds Viewing Page"] = (DateTimeOffset.Now.ToUnixTimeSeconds() - currentViewModel.StartLoadDateTime.ToUnixTimeSeconds()).ToString();
                    var analyticsService = IoCRegistry.Locate<IAnalyticsService>();
                    analyticsService?.TrackEventInBackground($"{ pageName } - Leave Page", eventProperties);
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Error generating page exit analytics", ex);
            }
        }

        /// <summary>
        /// The page stack always pops to root with the default animation; the animate flag only
        /// applies to closing popups. Neither operation is awaited, and failures are only logged.
        /// </summary>
        public void GoBackToRoot(bool animate = true)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                HandlePageExitAnalytics();
                Navigation.PopToRootAsync().ContinueWithExceptionLogging("Unable to pop to root");
                if(PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAllAsync(animate).ContinueWithExceptionLogging("Unable to pop all popups");
                }
            });
        }

        public void CloseAllModalPages(bool animate = true)
        {
            Logging.Info("BDNavigationService.CloseAllModelPages");
            Device.BeginInvokeOnMainThread(() =>
            {
                // Leave analytics fire even when there are no popups to close.
                HandlePageExitAnalytics();
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAllAsync(animate).ContinueWithExceptionLogging("Error poping all popup pages");
                }
            });
        }

        public void NavigateToWeb(string url)
        {
            // The case-insensitive "http" prefix accepts both http and https. Other or empty
            // values are ignored without any message, while a prefixed but malformed string makes
            // the Uri constructor throw.
            if (!string.IsNullOrEmpty(url) && url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                Device.OpenUri(new Uri(url));
            }
        }

        /// <summary>
        /// The action is passed as the navigation parameter, with animation off by default.
        /// </summary>
        public void NavigateTo<TViewModel>(Action<object, EventArgs> processAction, bool animate = false)
        {
            var vmKey = GetKey<TViewModel>();
            NavigateTo(vmKey, processAction, animate);
        }

        #region ForResult methods

        /// <summary>
        /// Resolved from the container on each access rather than stored.
        /// </summary>
        private IMessageQueue _messageQueue => IoCRegistry.Locate<IMessageQueue>();

        /// <summary>
        /// Navigate to a modal and wait for it to return a result of a specific type.
        /// </summary>
        /// <param name="param">An optional paramater to send to the destination VM.</param>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend OkCancelModalViewModel.</typeparam>
        /// <typeparam name="TResult">The type of message that the destination VM is expected to return. This message needs to extend ModalResultMessage; the Result can be any type required.</typeparam>
        /// <returns>Task<TResult> where TResult is the modal result type.</returns>
        public async Task<TResult> NavigateToModalForResult<TViewModel, TResult>(OkCancelModalViewModal.OkCancelModalVmParameter param) where TResult : ModalResultMessage where TViewModel : OkCancelModalViewModal
        {
            var completionSource = new TaskCompletionSource<TResult>();

            // The handler is registered before navigation starts, so a result published as soon as
            // the modal opens is still caught.
            _messageQueue.Register<TResult>(this, (message) =>
            {
                OnModalResult(message, completionSource);
            });

            NavigateToModal<TViewModel>(param);

            // Suspends until the modal's view model publishes a TResult message. If none is ever
            // sent, this task never completes.
            var modalResult = await completionSource.Task;

            _messageQueue.Unregister<TResult>(this);

            return modalResult;
        }

        /// <summary>
        /// Navigate to a modal and wait for it to return a result.
        /// </summary>
        /// <param name="param">An optional paramater to send to the destination VM.</param>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend OkCancelModalViewModel.</typeparam>
        /// <returns>Task<ModalResultMessage> where TResult is the modal result type.</returns>
        public Task<ModalResultMessage> NavigateToModalForResult<TViewModel>(OkCancelModalViewModal.OkCancelModalVmParameter param) where TViewModel : OkCancelModalViewModal
        {
            return NavigateToModalForResult<TViewModel, ModalResultMessage>(param);
        }

        /// <summary>
        /// Navigate to a modal and wait for it to return a result of a specific type.
        /// </summary>
        /// <param name="param">An optional paramater to send to the destination VM.</param>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend BaseBDAlertModalVMParameter.</typeparam>
        /// <typeparam name="TResult">The type of message that the destination VM is expected to return. This message needs to extend ModalResultMessage; the Result can be any type required.</typeparam>
        /// <returns>Task<TResult> where TResult is the modal result type.</returns>
        public async Task<TResult> NavigateToAlertModalForResult<TViewModel, TResult>(BaseBDAlertModalViewModel.BaseBDAlertModalVMParameter param) where TResult : ModalResultMessage where TViewModel : BaseBDAlertModalViewModel
        {
            var completionSource = new TaskCompletionSource<TResult>();

            _messageQueue.Register<TResult>(this, (message) =>
            {
                OnModalResult(message, completionSource);
            });

            NavigateToModal<TViewModel>(param);

            var modalResult = await completionSource.Task;

            _messageQueue.Unregister<TResult>(this);

            return modalResult;
        }

        /// <summary>
        /// Navigate to a modal and wait for it to return a result.
        /// </summary>
        /// <param name="param">An optional paramater to send to the destination VM.</param>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend BaseBDAlertModalVMParameter.</typeparam>
        /// <returns>Task<ModalResultMessage> where TResult is the modal result type.</returns>
        public Task<ModalResultMessage> NavigateToAlertModalForResult<TViewModel>(BaseBDAlertModalViewModel.BaseBDAlertModalVMParameter param) where TViewModel : BaseBDAlertModalViewModel
        {
            return NavigateToAlertModalForResult<TViewModel, ModalResultMessage>(param);
        }

        /// <summary>
        /// Shared by both modal result paths, so unregistering and completing happen together for
        /// one message at a time.
        /// </summary>
        private object modalResultLock = new object();

        /// <summary>
        /// Signal that the navigation to the modal page has completed with a result.
        /// </summary>
        /// <param name="message">The ModalResultMessage from the modal.</param>
        /// <param name="completionSource">The awaitable task that is waiting for the result of navigating to the modal.</param>
        /// <typeparam name="T">The type of the awaitable task.</typeparam>
        private void OnModalResult<T>(T message, TaskCompletionSource<T> completionSource)
        {
            lock (modalResultLock)
            {
                _messageQueue.Unregister<T>(this);
                // TrySetResult, rather than SetResult, lets a repeat message on an already
                // completed source pass without throwing.
                completionSource.TrySetResult(message);
            }
        }

        /// <summary>
        /// Navigate to another page and wait for it to return a result of a specific type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend BaseBDViewModel.</typeparam>
        /// <typeparam name="TResult">The type of message that the destination VM is expected to return. This message needs to extend ViewModelResultMessage; the Result can be any type required.</typeparam>
        /// <returns>Task<TReult> where TResult is the result type.</returns>
        public async Task<TResult> NavigateToForResult<TViewModel, TResult>(object parameters = null, bool animate = true)
        {
            var completionSource = new TaskCompletionSource<TResult>();

            // The subscription is keyed on both the view-model and result types, so only results
            // from that destination complete this call. Its handler removes the subscription
            // itself.
            _messageQueue.Register<ViewModelResultMessage<TViewModel, TResult>>(this, (message) =>
            {
                OnViewModelResult(message, completionSource);
            });

            NavigateTo<TViewModel>(parameters, animate);

            return await completionSource.Task;
        }

        private object vmResultLock = new object();

        /// <summary>
        /// Signal that the navigation to another page has completed with a result.
        /// </summary>
        /// <param name="message">The ViewModelResultMessage for the page.</param>
        /// <param name="completionSource">The awaitable task that is waiting for the result of navigating to the other page.</param>
        /// <typeparam name="TViewModel">The type of the destination VM. The VM must extend BaseBDViewModel.</typeparam>
        /// <typeparam name="TResult">The type of the awaitable task.</typeparam>
        private void OnViewModelResult<TViewModel, TResult>(ViewModelResultMessage<TViewModel, TResult> message, TaskCompletionSource<TResult> completionSource)
        {
            lock (vmResultLock)
            {
                _messageQueue.Unregister<ViewModelResultMessage<TViewModel, TResult>>(this);
                // A null message completes the wait with default(TResult), for example null for a
                // reference type or 0 for an int.
                completionSource?.TrySetResult(message != null ? message.Result : default(TResult));
            }
        }

        #endregion

        #region Retro Enroll

        /// <summary>
        /// Retrieves the currently displayed ViewModel.
        /// </summary>
        /// <returns>An instance of the view model.</returns>
        public BaseBDViewModel GetCurrentViewModel()
        {
            // Only the content-page stack is examined, so an open popup is ignored. The result is
            // null when the top page is not a BDContentPage.
            var navigationStack = DoGetNavigationStack();
            var page = navigationStack?.LastOrDefault();

            return (page as BDContentPage)?.ViewModel;
        }

        /// <summary>
        /// Returns a fresh list copy of the stack, or null when no navigation is available.
        /// </summary>
        protected virtual List<Page> DoGetNavigationStack()
        {
            var navigationStack = Navigation?.NavigationStack;
            return navigationStack?.ToList();
        }

        #endregion
    }
}
