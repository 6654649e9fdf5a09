/*
 * Wraps a single Docstore Models Message object and holds no logic.
 */
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class SendToChatMessage
    {
        public Message Message { get; set; }
    }
}
