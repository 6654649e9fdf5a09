/*
 * Chat contract: load and save a conversation, post a message as an object or as text with the
 * user's country, delete old conversations, and raise OnTipResponseFailure.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Chat
{
    public interface IChatService
    {
        Task<Conversation> GetConversation();

        Task<Message> PostMessage(Message message);

        Task<Message> PostMessage(string messageText, string userCountry);

        Task DeleteOldConversation();

        event Action OnTipResponseFailure;

        Task SaveConversation(Conversation conversation);
    }
}
