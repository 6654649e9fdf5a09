/*
 * Enumerations for chat messages: the message kind, the kind of attachment a message carries, and
 * the names of binding fields. None of them has explicit values, so each member's number follows
 * its position and changes if a member is inserted before it.
 */
namespace LANBEREX.Docstore.Models
{
    public enum EnumMessageType
    {
        Conversation,
        Tip
    }

    public enum enumAttachmentType
    {
        Text,
        Choice,
        ConversationWorkflow,
        Debug,
        Link,
        Postback,
        Selection
    }

    public enum enumBindingFields
    {
        BindDataType,
        ContentId,
        ContentType,
        DynamicChoiceId,
        WorkflowContentId,
        JSONWorkflow,
        JSONData,
        JSONWorkflowSubstitutionData,
        HeroImageUrl,
        WorkflowNodeId,
        RootWorkflowId,
        ChoiceId,
        ContentSlug,
        DynamicWorkflowData,
        SerializedDynamicWorkflow,
        Id,
        IconFile,
        TargetContentId,
        TargetContentType
    }
}
