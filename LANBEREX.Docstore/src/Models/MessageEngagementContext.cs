/*
 * Context in which a message engagement happens; None is the zero default.
 */
namespace LANBEREX.Docstore.Models
{
    public enum MessageEngagementContext
    {
        None,
        Tip,
        Followup,
        Insight,
        AMA,
        MessageSubmitted
    }
}
