using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using static LANBEREX.Docstore.Models.IdmUser;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Tag extension processor.
    /// </summary>
    public class RemoveTagExtensionProcessor : BaseExtensionProcessor<Tag>
    {
        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "removetags";
            }
        }

        /// <summary>
        /// Initializes a new instance of the RemoveTagExtensionProcessor
        /// </summary>
        public RemoveTagExtensionProcessor()
        {
        }

        /// <summary>
        /// Executes the extension - enqueuing it within the processor
        /// </summary>
        /// <returns>A serialzed payload for an extension key within a message that OUF can parse.</returns>
        /// <param name="node">Node.</param>
        /// <param name="extension">Extension.</param>
        /// <param name="state">State.</param>
        public async override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                        BaseWorkflowNode node,
                        Extension extension,
                        WorkflowModelState state
                    )
        {
            return await EnqueueExtensionTask(extension, new ExtensionArguments());
        }

        /// <summary>
        /// Enqueues the extension task.
        /// </summary>
        /// <returns>The extension task.</returns>
        /// <param name="extension">Extension.</param>
        /// <param name="args">Arguments.</param>
        public async override Task<Newtonsoft.Json.Linq.JObject> EnqueueExtensionTask(
                                                                            Extension extension,
                                                                            ExtensionArguments args
                                                                        )
        {
            // A tag is queued only when both Tag and TagType are present. The weight 1.0 is fixed
            // for every tag removed this way.
            var tagValue = extension.GetValueString("Tag");
            var tagType = extension.GetValueString("TagType");

            if (tagValue != null && tagType != null)
            {
                var tag = new Tag(tagType, tagValue, 1.0f);

                AddQueuedValue(tag);
            }

            return await base.EnqueueExtensionTask(extension, args);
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
            var tags = GetAllQueuedValues();
            if (tags != null && tags.Any())
            {
                // All queued tags are removed in a single call to the user profile service.
                await userProfileService.RemoveUserProfileTags(tags);
            }
        }
    }
}
