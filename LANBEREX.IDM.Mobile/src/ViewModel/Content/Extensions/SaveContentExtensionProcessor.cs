using System;
using CommonServiceLocator;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Content;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Saves the content for the given article.
    /// </summary>
    public class SaveContentExtensionProcessor : BaseExtensionProcessor<string>
    {
        /// <summary>
        /// The content selector.
        /// </summary>
        protected IContentSelectorService contentSelector;

        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "savecontent";
            }
        }

        /// <summary>
        /// Initializes a new instance of the SaveContentExtensionProcessor
        /// </summary>
        public SaveContentExtensionProcessor()
        {
            var services = ServiceLocator.Current;

            contentSelector = services.GetInstance<IContentSelectorService>();
        }

        /// <summary>
        /// Executes the extension - enqueuing it within the processor
        /// </summary>
        /// <returns>A serialzed payload for an extension key within a message that OUF can parse.</returns>
        /// <param name="node">Node.</param>
        /// <param name="extension">Extension.</param>
        /// <param name="state">State.</param>
        public async override System.Threading.Tasks.Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                        BaseWorkflowNode node,
                        Extension extension,
                        WorkflowModelState state
                    )
        {
            // Nothing is queued when no content context can be resolved for this node and
            // extension.
            var contentContextId = GetContentContext(node, extension);
            if (contentContextId != null)
            {
                AddQueuedValue(contentContextId);
            }

            return await base.EnqueueExtensionTask(node, extension, state);
        }

        /// <summary>
        /// Collects the queued values within the extension and executes the action
        /// </summary>
        /// <returns>The queue.</returns>
        public async override System.Threading.Tasks.Task ExecuteQueue(
                        WorkflowModelState state,
                        ExtensionArguments args = null
                    )
        {
            var values = GetAllQueuedValues();
            if (values != null)
            {
                foreach (var contentContextId in values)
                {
                    // We don't need this to delay, so run but ignore this one
                    contentSelector.SaveContentItemArticleById(contentContextId, TimeSpan.FromSeconds(30)).ContinueWith((arg) =>
                    {
                        if (arg?.Exception != null)
                        {
                            errorHandler.LogError(this, "Failed to save content from extension.  id=" + contentContextId, arg.Exception);
                        }
                    
                    }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                        
                }
            }
        }
    }
}
