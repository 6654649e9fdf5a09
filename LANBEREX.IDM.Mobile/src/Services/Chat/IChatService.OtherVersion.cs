using LANBEREX.Docstore.Models;
using System;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Chat
{
    /// <summary>
    /// Chat Service
    /// </summary>
    /// <seealso cref="ServiceBase" />
    public interface IChatService : IService
    {
        /// <summary>
        /// Called when [user message response failure] occurs
        /// </summary>
        event Action OnTipResponseFailure;

        /// <summary>
        /// Gets the conversation.
        /// </summary>
        /// <returns></returns>
        Task<Conversation> GetConversation();

        /// <summary>
        /// Posts the message.
        /// </summary>
        /// <param name="messageText">The message text.</param>
        /// <param name="userCountryName">The user&apos;s country</param>
        /// <returns></returns>
        Task<Message> PostMessage(string messageText, string userCountryName);

        /// <summary>
        /// Posts the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        Task<Message> PostMessage(Message message);

        /// <summary>
        /// Deletes the conversation.
        /// </summary>
        Task DeleteOldConversation();

        /// <summary>
        /// Saves the conversation.
        /// </summary>
        /// <param name="conversation">The conversation.</param>
        /// <returns></returns>
        Task SaveConversation(Conversation conversation);
    }
}
