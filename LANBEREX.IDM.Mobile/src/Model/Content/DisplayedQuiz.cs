/*
 * Wraps a WorkflowDoc as a DisplayedContent entry, taking Id from the workflow and Headline from
 * its root prompt. The three-argument constructor runs the one-argument one first, then replaces
 * ContentItem and TypeInfo. It switches Id to the given item's ContentId when that is not null.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class DisplayedQuiz : DisplayedContent
    {
        public WorkflowDoc Workflow { get; set; }

        public DisplayedQuiz() { }

        public DisplayedQuiz(WorkflowDoc workflow)
        {
            Workflow = workflow;
            Id = workflow?.Id;
            Headline = workflow?.Root?.Prompt;
            if (workflow != null)
            {
                // Only a non-null workflow gets a default ContentItem, built from its ContentId
                // with InstanceId 0.
                ContentItem = new ContentItem(workflow.ContentId)
                {
                    InstanceId = 0
                };
            }
        }

        public DisplayedQuiz(WorkflowDoc workflow, ContentItem contentItem, ContentTypeInfo typeInfo) : this(workflow)
        {
            this.TypeInfo = typeInfo;
            this.ContentItem = contentItem;
            if (contentItem?.ContentId != null) Id = contentItem?.ContentId;
        }
    }
}
