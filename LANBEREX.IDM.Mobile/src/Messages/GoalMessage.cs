/*
 * MessageType is a public field whose default, GoalSelected, is the nested enum's only member.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class GoalMessage
    {
        public enum GoalMessageType
        {
            GoalSelected
        }

        public GoalMessageType MessageType;
    }
}
