using System;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Content.Helpers;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Opens the link of the extension, either as a deep link or in the web view
    /// </summary>
    public class OpenLinkExtensionProcessor : BaseExtensionProcessor<string>
    {
        /// <summary>
        /// Handle deep link
        /// </summary>
        protected IDeepLinkHandler deepLinkHandler;

        /// <summary>
        /// Message Queue Service (send messages between ViewModels)
        /// </summary>
        protected readonly IMessageQueue messageQueue;

        /// <summary>
        /// The navigation service.
        /// </summary>
        protected readonly IBDNavigationService navigationService;

        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "openlink";
            }
        }

        /// <summary>
        /// Initializes a new instance of the OpenLinkExtensionProcessor
        /// </summary>
        public OpenLinkExtensionProcessor()
        {
            deepLinkHandler = IoCRegistry.Locate<IDeepLinkHandler>();
            messageQueue = IoCRegistry.Locate<IMessageQueue>();
            navigationService = IoCRegistry.Locate<IBDNavigationService>();
        }

        /// <summary>
        /// Executes the extension - enqueuing it within the processor
        /// </summary>
        /// <returns>A serialzed payload for an extension key within a message that OUF can parse.</returns>
		/// <param name="node">Node.</param>
        /// <param name="extension">Extension.</param>
        /// <param name="state">State.</param>
        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                        BaseWorkflowNode node,
                        Extension extension,
                        WorkflowModelState state
                    )
        {
            string nodeUrl = null;

			// The "%Tip.Url%" placeholder is replaced with the Link of the first Tip in the
			// context data. If no Tip is present, nodeUrl stays null and the fallback below is
			// used.
			if (extension.GetValueString("Url") == "%Tip.Url%")
            {
                var size = state?.ContextData?.Count;
                if (size != null)
                {
                    for (var i = 0; i < size; i++)
                    {
                        if (state.ContextData[i] is Tip)
                        {
                            nodeUrl = (state.ContextData[i] as Tip).Link;
                            break;
                        }
                    }
                }
            }

            // Passing a new ExtensionArguments drops the node's context; only the resolved Tip url
            // travels onward.
            return EnqueueExtensionTask(extension, new ExtensionArguments { Value = nodeUrl });
        }

        /// <summary>
        /// Enqueues the extension task.
        /// </summary>
        /// <returns>The extension task.</returns>
        /// <param name="extension">Extension.</param>
        /// <param name="args">Arguments.</param>
        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                                                                Extension extension,
                                                                ExtensionArguments args
                                                            )
        {
            // An explicit Value is queued without the http or deep-link check that applies to the
            // extension's own Url.
            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                AddQueuedValue(args.Value);
            }
            else
            {
                var url = extension.GetValueString("Url");
                if (!string.IsNullOrEmpty(url))
                {
                    //Special product logic. If link is prefixed with http or is a deeplink then we view the link
                    //Otherwise we will do nothing
                    if (url.StartsWith("http", StringComparison.InvariantCulture)
                        || DeepLinker.IsDeepLinkUrl(url))
                    {
                        AddQueuedValue(url);
                    }
                }
            }

            return base.EnqueueExtensionTask(extension, args);
        }

        /// <summary>
        /// Collects the queued values within the extension and executes the action
        /// </summary>
        /// <returns>The queue.</returns>
        public async override Task ExecuteQueue(
                            WorkflowModelState state,
                            ExtensionArguments args = null
                        )
        {
            if (QueuedValues != null)
            {
                // Every queued url is opened in queue order, so several openlink extensions in one
                // step will each navigate.
                foreach (string url in QueuedValues)
                {
                    ViewUrl(url);
                }
            }
        }

        /// <summary>
        /// Views the URL.
        /// </summary>
        /// <param name="url">URL.</param>
        protected virtual void ViewUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                Logging.Warn("Cannot traverse to empty URL");
                return;
            }

            // Deep links go to the deep-link handler, and everything else opens in the web view.
            // When there is no navigation service, a non-deep-link url is ignored.
            if (DeepLinker.IsDeepLinkUrl(url))
            {
                deepLinkHandler.LaunchUrl(url);
            }
            else if (navigationService != null)
            {
                navigationService.NavigateToWeb(url);
            }
        }
    }
}
