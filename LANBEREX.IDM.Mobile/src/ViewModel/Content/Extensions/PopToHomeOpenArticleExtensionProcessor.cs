using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CommonServiceLocator;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Returns to the home page and opens the given article.
    /// </summary>
    public class PopToHomeOpenArticleExtensionProcessor : BaseExtensionProcessor<string>
    {
        /// <summary>
        /// The deep link handler.
        /// </summary>
        protected IDeepLinkHandler deepLinkHandler;

        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "popToHomeOpenArticle";
            }
        }

        /// <summary>
        /// Initializes a new instance of the PopToHomeOpenArticleExtensionProcessor
        /// </summary>
        public PopToHomeOpenArticleExtensionProcessor()
        {
            var services = ServiceLocator.Current;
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
            // The node's ContentContextId is used as the article id; a null node throws here.
            return EnqueueExtensionTask(extension, new ExtensionArguments { Value = node.ContentContextId });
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
            // A null args throws here, since args is dereferenced without a check.
            if (args.Value != null)
            {
                AddQueuedValue(args.Value);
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
            var navServ = IoCRegistry.Locate<IBDNavigationService>();

            var values = GetAllQueuedValues();
            if (values != null && values.Count > 0)
            {
                // Only the last queued article is opened. Earlier ones are dropped, because
                // popping to home can show only one article.
                navServ.PopToHomeThenNavigateTo<ArticleDetailsViewModel>(values.Last(), true);
            }
        }
    }
}
