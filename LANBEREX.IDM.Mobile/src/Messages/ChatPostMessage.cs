/*
 * Wraps a single MessageText string, with no validation or behavior.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class ChatPostMessage
    {
        public string MessageText { get; set; }
    }
}
