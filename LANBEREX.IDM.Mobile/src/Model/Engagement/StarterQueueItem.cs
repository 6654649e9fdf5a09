/*
 * Holds one queued starter entry: its type, question text, workflow and content ids, link URL and
 * a numeric priority.
 */
namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class StarterQueueItem
    {
        public long Id { get; set; }
        public string StarterType { get; set; }
        public string StarterQuestion { get; set; }
        public string WorkflowContentId { get; set; }
        public long WorkflowId { get; set; }
        public long Priority { get; set; }
        public string ContentId { get; set; }
        public string LinkUrl { get; set; }
    }
}
