using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Manages loading all extensions from the nodes and, if implemented, sends them to extension processors.
    /// 
    /// This class has some major issues with performance in the way it works. Key issues include:
    /// 
    /// 1) Extensions don't come inline with the node, so the "batch as much as you can" approach is used,
    /// executing extensions as they're encountered. This means multiple calls to repository, and then 
    /// another call at the end, instead of a single batched call as a batch load would much more efficiently 
    /// achieve.
    /// 
    /// 2) Each processor separately queues extensions they've identified and executes them for each node. When 
    /// there's a differentiated result between processors, a given extension can end up being executed 
    /// more times than expected in this call. Because most processors can separate identical data between 
    /// calls, they rely on this, but there are cases where it doesn't. This should be changed to an 
    /// approach that evaluates before running and gets a definitive list, but it's going to be rough to change.
    /// </summary>
    public class ExtensionProcessingService : IExtensionProcessingService
    {
        /// <summary>
        /// The processors.
        /// </summary>
        public List<IExtensionProcessor> Processors { get; private set; }
        /// <summary>
        /// This processor receives only extensions that no custom processor returned a payload for.
        /// It is also run and reset alongside the custom processors.
        /// </summary>
        public IExtensionProcessor DefaultProcessor { get; private set; }

        /// <summary>
        /// Error handler
        /// </summary>
        protected IErrorHandler errorHandler
        {
            get
            {
                return IoCRegistry.Locate<IErrorHandler>();
            }
        }

        /// <summary>
        /// Document store repository
        /// </summary>
        protected IRepositoryService repository
        {
            get
            {
                return IoCRegistry.Locate<IRepositoryService>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the ExtensionProcessingService
        /// </summary>
        public ExtensionProcessingService(IExtensionProcessorFactory extensionProcessorFactory)
        {
            // A null factory or a null list from it leaves an empty processor list, so later loops
            // never meet a null Processors list.
            this.Processors = extensionProcessorFactory?.GetCustomProcessors();
            if (this.Processors == null)
            {
                this.Processors = new List<IExtensionProcessor>();
            }

            this.DefaultProcessor = extensionProcessorFactory?.GetDefaultProcessor();
        }

        /// <summary>
        /// Preprocesses the workflow state.
        /// </summary>
        /// <returns>A task, which can return a modifed <see cref="WorkflowModelState"/>.</returns>
        /// <param name="state">The workflow step state.</param>
        public async Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state)
        {
            if (DefaultProcessor == null && (Processors == null || Processors.Any() == false))
            {
                return state;
            }

            var extensions = new List<Extension>();

            // The dialog's own extensions and those of all its choices are combined and then
            // de-duplicated by Id. This way an extension shared by several choices is preprocessed
            // once.
            extensions.AddRange(await GetExtensions(state.Dialog));
            extensions.AddRange(await GetExtensions(state.Dialog?.Choices));

            var distinctExtId = new DistinctExtensionId();
            extensions = extensions.Distinct(distinctExtId).ToList();

            var modelState = state;
            // Processors run in the order the factory lists them, and each one receives the state
            // returned by the previous one. Reordering the factory list can change the final
            // state.
            foreach (var processor in this.Processors)
            {
                var actionableExtensions = extensions
                    ?.Where(e => processor.IsActionableExtension(e))
                    .ToList();
                
                modelState = await processor.PreprocessWorkflowState(modelState, actionableExtensions);
            }

            return modelState;
        }

        /// <summary>
        /// This builds one payload per non-null node and lets every matching custom processor queue
        /// each extension. It returns null when there are no nodes or no processors at all.
        /// </summary>
        public async Task<ExtensionProcessorResult> EnqueueAllProcessors(
                            List<BaseWorkflowNode> nodes,
                            WorkflowModelState state
                        )
        {
            if (nodes == null || nodes.Any() == false)
                return null;

            if (DefaultProcessor == null && (Processors == null || Processors.Any() == false))
            {
                return null;
            }

            var result = new ExtensionProcessorResult
            {
                ReturnPayloads = new List<ContentSelectionPayload>(),
            };

            foreach (var node in nodes)
            {
                if (Logging.Assert(node != null, "node was null"))
                {
                    var extensions = await GetExtensions(node);
                    if (extensions != null)
                    {
                        var payload = new ContentSelectionPayload
                        {
                            ContentContext = node.ContentContextId,
                            Extensions = new List<Newtonsoft.Json.Linq.JObject>()
                        };
                        // A Dialog payload carries no choice id, while a choice node's payload
                        // uses its ContentId as the choice id.
                        if (node is Dialog)
                        {
                            payload.ChoiceId = null;
                        }
                        else
                        {
                            payload.ChoiceId = node.ContentId;
                        }

                        foreach (var ext in extensions)
                        {
                            if (Logging.Assert(ext != null, "ext was null"))
                            {
                                var processed = false;

                                foreach (var processor in this.Processors)
                                {
                                    
                                    if (Logging.Assert(processor != null, "processor was null") && processor.IsActionableExtension(ext))
                                    {
                                        // More than one custom processor can act on the same
                                        // extension. A processor that returns null does not count
                                        // as handling it, so the default processor may still run
                                        // for that extension.
                                        var returnData = await processor.EnqueueExtensionTask(node, ext, state);
                                        if (returnData != null)
                                        {
                                            payload.Extensions.Add(returnData);
                                            processed = true;
                                        }
                                    }
                                }

                                if (!processed && DefaultProcessor != null)
                                {
                                    var returnData = await DefaultProcessor.EnqueueExtensionTask(node, ext, state);

                                    if (returnData != null)
                                    {
                                        payload.Extensions.Add(returnData);
                                    }
                                }
                            }
                        }

                        result.ReturnPayloads.Add(payload);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Executes all queued tasks in the extensions service.
        /// </summary>
        /// <returns>The all processors.</returns>
        /// <param name="state">The node that was selected in the UI.</param>
        public async Task ExecuteAllProcessors(WorkflowModelState state)
        {
            // Returning here only when there is neither a default processor nor any custom
            // processor.
            if (DefaultProcessor == null && (Processors == null || Processors.Any() == false))
            {
                return;
            }

            var tasks = new List<Task>();
            foreach (var processor in Processors)
            {
                tasks.Add(processor.ExecuteQueue(state));
            }

            if (DefaultProcessor != null)
            {
                tasks.Add(DefaultProcessor.ExecuteQueue(state));
            }

            // Once execute tasks are finished
            await Task.WhenAll(tasks);

            tasks = new List<Task>();
            foreach (var processor in Processors)
            {
                tasks.Add(processor.ResetQueue());
            }
            if (DefaultProcessor != null)
            {
                tasks.Add(DefaultProcessor.ResetQueue());
            }
            await Task.WhenAll(tasks);
        }

        protected async Task<List<Extension>> GetExtensions(List<DynamicChoice> choices)
        {
            var extensions = new List<Extension>();

            if (choices != null)
            {
                foreach (var choice in choices)
                {
                    extensions.AddRange(await GetExtensions(choice));
                }
            }

            return extensions;
        }

        protected async Task<List<Extension>> GetExtensions(BaseWorkflowNode node)
        {
            var extensions = new List<Extension>();
            if (node?.Extensions != null)
            {
                foreach (var id in node.Extensions)
                {
                    // The onboarding extension is served from data held in memory instead of the
                    // repository. When its detail is null, the code falls through to a repository
                    // load.
                    if (OnboardingPageViewModel.OnboardingWorkflowExtensionData?.OnboardingExtentionId == id)
                    {
                        if (OnboardingPageViewModel.OnboardingWorkflowExtensionData?.OnboardingExtensionDetail != null)
                        {
                            extensions.Add(OnboardingPageViewModel.OnboardingWorkflowExtensionData.OnboardingExtensionDetail);
                            continue;
                        }
                    }

                    var model = await repository.GetAsync<Extension>(id);
                    if (model != null)
                    {
                        extensions.Add(model);
                    }
                    else
                    {
                        // A missing extension is logged and skipped, so one bad id does not stop
                        // the other extensions from loading.
                        var ex = new Exception("Failed to load extension");
                        ex.Data.Add("id", id);
                        errorHandler.LogError(this, ex.Message, ex);
                    }
                }
            }

            return extensions;
        }

        /// <summary>
        /// Executes a single extension given it's arguments, running enqueue, execute queue, and reset queue and letting processors do their internal steps.
        /// </summary>
        /// <returns>The task accomplishing the execution on the extension, internal to the processors.</returns>
        /// <param name="extension">Extension.</param>
        /// <param name="args">Arguments.</param>
        public async Task ExecuteExtension(Extension extension, ExtensionArguments args)
        {
            if (Processors == null || Processors.Any() == false)
            {
                return;
            }

            if (extension != null)
            {
                foreach (var processor in Processors)
                {
                    // Only the first processor that claims the extension runs it, through a full
                    // enqueue, execute and reset cycle. This differs from EnqueueAllProcessors,
                    // where every matching processor runs.
                    if (processor.IsActionableExtension(extension))
                    {
                        await processor.EnqueueExtensionTask(extension, args);
                        await processor.ExecuteQueue(null, args);
                        await processor.ResetQueue();
                        return;
                    }
                }
            }
        }

        private class DistinctExtensionId : IEqualityComparer<Extension>
        {
            public bool Equals(Extension x, Extension y)
            {
                // Equality and hashing use Id alone, so two different Extension objects with the
                // same Id count as one. Null Ids compare equal and hash to 0.
                return string.Equals(x?.Id, y?.Id);
            }

            public int GetHashCode(Extension obj)
            {
                return obj?.Id?.GetHashCode() ?? 0;
            }
        }
    }
}
