using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Extension processor that tracks curriculum topic plan progress and stats
    /// </summary>
    public class ExpandCurriculumTopicPlanExtensionProcessor : BaseExtensionProcessor<CurriculumStats>
    {
        /// <summary>
        /// Key of the extension this processor will execute
        /// </summary>
        public override string ActionKey
        {
            get
            {
                return "expandtopicplan";
            }
        }

        readonly IPersonalDataService personalDataService;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExpandCurriculumTopicPlanExtensionProcessor()
        {
            this.personalDataService = IoCRegistry.Locate<IPersonalDataService>();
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
            // Topic plan handles stuff differently than most extensions because at the time these are processed
            // topic plans aren't loaded yet and aren't really guarantee to load. We'll handle them when the workflow
            // does eventually load a topic plan, and it's dependent on CurriculumModel being off.

            if (state.ContextData != null)
            {
                // Only the first TopicPlanGroup with topic plans in the context data is queued; the
                // break below stops the scan once one is found, so later groups in the same state
                // are ignored.
                foreach (var contextObj in state.ContextData)
                {
                    if (contextObj is TopicPlanGroup group)
                    {
                        var topicPlanIds = new List<string>();
                        foreach (var plan in group.TopicPlans)
                        {
                            topicPlanIds.Add(plan.ContentId);
                        }

                        // The last topic plan id in the group is passed as the third argument. A
                        // group whose TopicPlans list is empty has no last id, so it is skipped.
                        if (topicPlanIds.Count == 0)
                        {
                            continue;
                        }

                        var stats = new CurriculumStats(
                            group.ContentId,
                            topicPlanIds,
                            topicPlanIds[topicPlanIds.Count - 1],
                            node.ContentContextId
                        );

                        // Queueing only records the stats; nothing is written to the progress
                        // store until ExecuteQueue runs.
                        AddQueuedValue(stats);

                        break;
                    }
                }
            }

            return base.EnqueueExtensionTask(node, extension, state);
        }

        /// <summary>
        /// Collects the queued values within the extension and executes the action
        /// </summary>
        /// <returns>The queue.</returns>
        public async override Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            var values = GetAllQueuedValues();
            if (values != null && values.Count > 0)
            {
                // The queued stats are merged into freshly fetched progress stats, so curriculums
                // already saved by earlier runs are kept.
                var stats = await this.personalDataService.GetProgressStats(true);

                var anyChanges = false;
                foreach (var value in values)
                {
                    // A curriculum whose ContentId already has stats is left untouched. Existing
                    // progress is never overwritten, and queued duplicates are added only once.
                    if (stats.GetCurriculumStats(value.ContentId) == null)
                    {
                        if (stats.Curriculums == null)
                        {
                            stats.Curriculums = new List<CurriculumStats>();
                        }
                        stats.Curriculums.Add(value);
                        anyChanges = true;
                    }
                }

                // The save only happens when at least one new curriculum was added, which avoids a
                // write on repeat visits.
                if (anyChanges)
                {
                    await this.personalDataService.SaveProgressStats(stats);
                }
            }
        } // end ExecuteQueue
    }
}
