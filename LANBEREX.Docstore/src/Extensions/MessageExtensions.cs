using System.Linq;
using LANBEREX.Docstore.Models;

namespace LANBEREX.Docstore.Extensions
{
    public static class MessageExtensions
    {
        /// <summary>
        /// Whether the message offers the user a selection to make.
        /// </summary>
        public static bool HasSelection(this Message message)
        {
            return message?.Attachments?.Any(a => a?.Type == enumAttachmentType.Selection) == true;
        }
    }
}
