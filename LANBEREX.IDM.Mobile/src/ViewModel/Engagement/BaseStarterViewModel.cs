/*
 * Base for starter view models. It subscribes once to the content selector's ContentChanged event
 * so that content changes call RefreshStarterData, which subclasses override, and Cleanup removes
 * the subscription. A tapped starter with a content id gets a content-view log and an analytics
 * event chosen by its type. Then each of the starter's extensions is loaded and run concurrently,
 * and the call waits for all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Content;
using System.Linq;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel.Engagement
{
    /// <summary>
    /// General class for Engagement ViewModel inheritance
    /// </summary>
    public abstract class BaseStarterViewModel : BaseBDViewModel
    {
        //Starter Types
        private const string _subOnBoardingTypeString = "subonboarding";

        /// <summary>
        /// These type constants are compared with the starter type after ToLower, so they must stay
        /// lower case to ever match.
        /// </summary>
        private const string _insightTypeString = "insight";

        private const string _promoTypeString = "promo";
        /// <summary>
        /// This flag keeps the handler from being subscribed twice and lets Cleanup unsubscribe
        /// only when subscribed.
        /// </summary>
        private bool contentChangedHandlerAdded;

        public BaseStarterViewModel()
        {
            // Subscribes at construction. Later calls do nothing until Cleanup clears the flag.
            CheckToAddEventHandler();
        }

        private void ContentSelectorService_ContentChanged(object sender, EventArgs e)
        {
            // The refresh is not awaited. The continuation only logs a fault, so refresh errors
            // are recorded rather than lost.
            RefreshStarterData().ContinueWith(task =>
            {
                if (task?.Exception != null)
                {
                    errorHandler.LogError(this, "Failure to refresh starter data", task.Exception);
                }
            });
        }

        protected virtual Task RefreshStarterData()
        {
            // By default this does nothing; subclasses override it to reload their content.
            return Task.Run(() =>
            {
                return;
            });
        }

        public override void Cleanup()
        {
            if (contentChangedHandlerAdded)
            {
                ContentSelectorService.ContentChanged -= ContentSelectorService_ContentChanged;
                // Resetting the flag lets a later CheckToAddEventHandler subscribe again.
                contentChangedHandlerAdded = false;
            }
        }

        /// <summary>
        /// Subscribes to Event Handler for ContentChanged once
        /// </summary>
        protected void CheckToAddEventHandler()
        {
            if (!contentChangedHandlerAdded)
            {
                ContentSelectorService.ContentChanged += ContentSelectorService_ContentChanged;
                contentChangedHandlerAdded = true;
            }
        }

        /// <summary>
        /// Handle starter pressed by tracking it and executing its extensions
        /// </summary>
        /// <param name="starter">starter that has been tapped</param>
        /// <returns></returns>
        protected async Task HandleStarterPressed(Starter starter)
        {
            // Tracking needs a content id. Extension execution below is a separate check, so it
            // still runs without one.
            if (starter != null && starter.ContentId != null)
            {
                try
                {
                    //record in stats
                    ContentSelectorService.LogContentView(starter.ContentId).ContinueWithExceptionLogging($"Error logging ContentView in {GetType()}.HandleStarterPressed");

                    string analyticsEvent = string.Empty;

                    //track starter clicked to analytics
                    if (starter.Type != null)
                    {
                        // Lowercasing makes the type match case-insensitive. For example, "Promo"
                        // gives "Promo - Clicked", and an unlisted type gives the unknown event.
                        switch (starter.Type.ToLower())
                        {
                            case _subOnBoardingTypeString:
                                analyticsEvent = "SubOnBoarding - Clicked";
                                break;
                            case _insightTypeString:
                                analyticsEvent = "Insight - Clicked";
                                break;
                            case _promoTypeString:
                                analyticsEvent = "Promo - Clicked";
                                break;
                            default:
                                analyticsEvent = "Unknown starter clicked";
                                break;
                        }
                    }
                    else
                    {
                        // A starter with no type is reported as a generic insight click.
                        analyticsEvent = "Generic Insight - Clicked";
                    }

                    TrackStarterAnalytics(starter, analyticsEvent);
                }
                catch (Exception ex)
                {
                    // Tracking failures are caught here so the extensions below still run.
                    LogError("Failure to track starter clicked", ex);
                }
            }
            //execute and track starter extension
            if (starter != null && starter.ExtensionIds != null)
            {
                List<Task> extensionTasks = new List<Task>();

                foreach (string extensionId in starter.ExtensionIds)
                {
                    // Each extension task starts without being awaited, so all run concurrently.
                    // Awaiting WhenAll passes any failure on to the caller.
                    Task extensionTask = ExecuteExtension(extensionId, starter);
                    extensionTasks.Add(extensionTask);
                }

                if (extensionTasks.Count > 0)
                {
                    await Task.WhenAll(extensionTasks);
                }
            }
        }

        private async Task ExecuteExtension(string extensionId, Starter starter)
        {
            // Services are located on every call. The extension is fetched by id and run with the
            // starter as its parent model.
            IRepositoryService repoService = IoCRegistry.Locate<IRepositoryService>();
            IExtensionProcessingService extProcessorService = IoCRegistry.Locate<IExtensionProcessingService>();
            Docstore.Content.Extension extension = await repoService.GetAsync<Docstore.Content.Extension>(extensionId);
            await extProcessorService.ExecuteExtension(extension, new ExtensionArguments { ParentModel = starter });
        }

        protected virtual void TrackStarterAnalytics(Starter starter, string analyticsEvent)
        {
            // Null-conditionals turn missing starter values into null entries. SortOrder is stored
            // as text.
            Dictionary<string, string> analyticsInstanceMetaData = new Dictionary<string, string>()
            {
                { "Id",starter?.Id?.ToString()},
                { "Name", starter?.Title},
                { "Text", starter?.Text},
                { "SortOrder", starter?.SortOrder.ToString()},
                { "ContentContextId", starter?.ContentContextId}
            };

            if (starter.ExtensionIds != null)
            {
                // Ids are joined with a comma and space; for example, ids a and b give "a, b".
                analyticsInstanceMetaData.Add("ExtensionId", String.Join(", ", starter.ExtensionIds));
            }

            // The event is sent in the background and not awaited.
            analyticsService.TrackEventInBackground(analyticsEvent, analyticsInstanceMetaData);
        }
    }
}
