/*
 * Collects link destinations while extensions are enqueued, then opens each one on ExecuteQueue.
 * Deep link URLs go to the deep link handler along with the argument's content context id, and all
 * other destinations open as web pages through the navigation service. The handler is resolved
 * once in the constructor, while the navigation service is resolved on each ExecuteQueue call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Content.Helpers;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CommonServiceLocator;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public class DeepLinkExtensionProcessor : BaseExtensionProcessor<string>
    {
        protected IDeepLinkHandler deepLinkHandler;
        public override string ActionKey
        {
            get { return "deeplink"; }
        }

        public DeepLinkExtensionProcessor()
        {
            var serviceLocator = ServiceLocator.Current;
            deepLinkHandler = serviceLocator.GetInstance<IDeepLinkHandler>();
        }

        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(BaseWorkflowNode node, Extension extension, WorkflowModelState state)
        {
            // The deeplink is taken from the node's exit url
            var value = node?.ExitUrl;
            return EnqueueExtensionTask(extension, new ExtensionArguments { Value = value} );
        }

        /// <summary>
        /// args must not be null, because its Value is read without a check.
        /// </summary>
        public override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(Extension extension, ExtensionArguments args)
        {
            if( args.Value != null)
            {
                AddQueuedValue(args.Value);
            }
            else
            {
                var value = extension.GetValueString("Destination");
                // A Destination that is not already a deep link URL is rebuilt as an app deep
                // link, and it is queued only if the result is non-empty.
                if (!DeepLinker.IsDeepLinkUrl(value))
                {
                    value = DeepLinker.BuildAppDeepLink(value);
                }
                if (!String.IsNullOrEmpty(value))
                {
                    AddQueuedValue(value);
                }
            }
            return base.EnqueueExtensionTask(extension, args);
        }


        public override async Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            var navService = IoCRegistry.Locate<LANBEREX.IDM.Mobile.Services.IBDNavigationService>(true);

            // Destinations are opened in the order they were queued.
            List<string> dests = GetAllQueuedValues();
            if (dests != null)
            {
                foreach (var dest in dests)
                {
                    if (DeepLinker.IsDeepLinkUrl(dest))
                    {
                        deepLinkHandler.LaunchUrl(dest, args?.ContentContextId);
                    }
                    else
                    {
                        // If no navigation service is registered, non-deep-link destinations are
                        // skipped silently.
                        if (navService != null)
                        {
                            navService.NavigateToWeb(dest);
                        }
                    }
                }
            }
        }
    }
}
