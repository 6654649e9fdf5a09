/*
 * Declares workflow extension processing: preprocessing a WorkflowModelState, enqueueing
 * processors for a list of nodes, executing the processors, and running one extension with
 * arguments.
 */
using LANBEREX.Docstore.Content;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Only EnqueueAllProcessors returns a result object; the other execution steps return a plain
    /// Task.
    /// </summary>
    public interface IExtensionProcessingService
    {
        Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state);
        Task<ExtensionProcessorResult> EnqueueAllProcessors(List<BaseWorkflowNode> nodes, WorkflowModelState state);
        Task ExecuteAllProcessors(WorkflowModelState state);
        Task ExecuteExtension(Extension extension, ExtensionArguments args);
    }
}
