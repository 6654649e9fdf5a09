/*
 * Declares an extension processor identified by ActionKey. It decides whether it can act on an
 * extension, enqueues tasks from a node and state or from arguments, and returns JObject results.
 */
using LANBEREX.Docstore.Content;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public interface IExtensionProcessor
    {
        string ActionKey { get; }
        bool IsActionableExtension(Extension extension);

        Task<JObject> EnqueueExtensionTask(BaseWorkflowNode node, Extension extension, WorkflowModelState state);
        Task<JObject> EnqueueExtensionTask(Extension extension, ExtensionArguments args);
        /// <summary>
        /// args defaults to null; ResetQueue clears the queue.
        /// </summary>
        Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null);
        Task ResetQueue();
        Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state, System.Collections.Generic.List<Extension> extensions);
    }

}
