using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Exceptions;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Chat
{
    ///<inheritdoc cref="IChatService"/>
    public class ChatService : ServiceBase, IChatService
    {
        /// <summary>
        /// CHAT_BOT_NAME
        /// </summary>
        public static readonly string CHAT_BOT_NAME = "dhcore-chatbot";

        /// <summary>
        /// The semaphore slim
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Gets or sets the conversation.
        /// </summary>
        /// <value>
        /// The conversation.
        /// </value>
        private Conversation Conversation { get; set; }

        /// <summary>
        ///  max number of messages to save locally
        /// </summary>
        private static readonly int MAXIMUM_MESSAGE_DEFAULT = 128;

        /// <inheritdoc/>
        public event Action OnTipResponseFailure;

        ///<inheritdoc/>
        public ChatService(IErrorHandler errorHandler) : base(errorHandler)
        {

        }

        ///<inheritdoc/>
        public async Task<Conversation> GetConversation()
        {
            // GetConversation and PostMessage both take Lock, so a post never runs while the
            // conversation document is being loaded or created, and the lock is released in
            // finally even when loading throws.
            await Lock();
            try
            {
                return await GetConversationDoc();
            }
            catch (AssertFailureException assertEx)
            {
                // Assertion failures are rethrown before the general handler so they are not
                // logged a second time as a conversation error.
                throw assertEx;
            }
            catch (Exception exe)
            {
                LogError($"Could not get active conversation", exe);
                throw exe;
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Posts the message.
        /// </summary>
        /// <param name="messageText">The message text.</param>
        /// <param name="userCountryName">The user's country.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">[ChatService] - Null user sending message.</exception>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<Message> PostMessage(string messageText, string userCountryName)
        {
            IdmUser user;
            try
            {
                // Any failure to load the user profile surfaces as InvalidOperationException
                // carrying the message text, not as the underlying exception type.
                user = await UserProfileService.GetUserDoc();
            }
            catch (Exception e)
            {
                var error = $"Unable post message to chat: {messageText}";
                LogError(error, e);
                throw new InvalidOperationException(error, e);
            }

            if (user == null)
            {
                throw new ArgumentNullException("[ChatService] - Null user sending message.");
            }
            var message = new Message
            {
                AuthorId = user.Id,
                DateTime = TimeProvider.CurrentDateTime,
                IsUserMessage = true,
                UserCountry=userCountryName,
                Attachments = new List<MessageAttachment>
                {
                    new MessageAttachment
                    {
                        Type = enumAttachmentType.Text,
                        Text = messageText
                    }
                }
            };

            // The overload takes the lock itself, so this method must not hold it beforehand or
            // the call would wait forever on the single-slot lock.
            return await PostMessage(message);
        }

        ///<inheritdoc/>
        public async Task<Message> PostMessage(Message message)
        {
            await Lock();
            try
            {
                //Get Url for server endpoint for chat
                var serviceOptions = this.ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options");

                if (message == null)
                {
                    throw new ArgumentNullException("[ChatService] - Null message passed in.");
                }

                // A missing or blank Chat.Post url is treated as a hard error rather than posting
                // to a relative or empty address.
                if (string.IsNullOrWhiteSpace(serviceOptions?.Chat?.Post))
                {
                    LogInfo("Cannot post to conversation, no POST url set");
                    throw new ArgumentNullException("[ChatService] - No post url set in options");
                }

                message.AppVersion = SystemInfoService?.GetApplicationVersion();
                // AppLocale uses the IETF tag (for example "en-US"), while the query string below
                // uses CultureInfo.Name; the server sees both forms of the same culture.
                message.AppLocale = Localize.GetCurrentCultureInfo().IetfLanguageTag;

                var serverUrl = $"{serviceOptions?.Chat?.Post}?culture={Localize.GetCurrentCultureInfo().Name}";
                //Post message to server Chat
                Message resMessage;
                try
                {
                    // IgnoreFailure lets a failed request come back as null instead of throwing,
                    // which is what drives the tip event and the fallback reply below.
                    resMessage = await this.RestService.Post<Message>(serverUrl, message, RestOptions.IgnoreFailure);
                }
                catch(Exception e)
                {
                    this.LogError($"Could not Post Message (ID: {message.MessageId})",e);
                    throw e;
                }

                // Only tip messages raise OnTipResponseFailure; ordinary messages just get the
                // fallback reply.
                if (message.Type==LANBEREX.Docstore.Models.EnumMessageType.Tip && resMessage == null)
                {
                    this.OnTipResponseFailure?.Invoke();
                }

                //Update the Conversation Document with the return message *nulls expected if there is connectivity issues
                this.errorHandler.Assert(resMessage != null, "Got null response when posting message to chat");

                //if the request fails, or comes back with invalid info
                if(resMessage is null)
                {
                    // The fallback reply is attributed to the chat bot with a translated error
                    // text, so the caller always gets a message to show. Its time is the UTC form
                    // of the clock value, unlike user messages, which keep the offset value.
                    resMessage = new Message { AuthorId = CHAT_BOT_NAME, DateTime = TimeProvider.CurrentDateTime.UtcDateTime, Attachments = new List<MessageAttachment> { new MessageAttachment { Type = enumAttachmentType.Text, Text = BundleResourceManager.Translate("ChatPostError") } } };
                }

                return resMessage;
            }
            catch (AssertFailureException assertEx)
            {
                throw assertEx;
            }
            catch (Exception exe)
            {
                LogError($"Could not post message to server", exe);
                throw exe;
            }
            finally
            {
                // Released on every path, including the argument errors above, because the lock
                // was taken before the try.
                ReleaseLock();
            }
        }

        /// <summary>
        /// Deletes the conversation.
        /// </summary>
        public async Task DeleteOldConversation()
        {
            //Get Document for Current Conversation
            var user = await UserProfileService.GetUserDoc();
            // This assumes the user document is present; a null user here throws before any
            // trimming happens.
            var conv = await this.Repo.GetAsync<Conversation>(Conversation.CreateId(user.Id));

            var serviceOptions = this.ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options");
            // With no configured limit, the last 128 messages are kept.
            int chatMessageLimit = serviceOptions?.ChatMessageLimit ?? MAXIMUM_MESSAGE_DEFAULT;

            if (conv != null && conv.Messages.Count > chatMessageLimit)
            {
                // The oldest messages sit at the front, so removing from index 0 keeps the newest.
                // For example, 200 messages with a limit of 128 drops the first 72. The trimmed
                // conversation is then saved.
                conv.Messages.RemoveRange(0, (conv.Messages.Count - chatMessageLimit));
                await SaveConversation(conv);
            }
        }

        /// <summary>
        /// Gets the conversation doc.
        /// </summary>
        /// <returns></returns>
        private async Task<Conversation> GetConversationDoc()
        {
            //Attempt to get the document for the convo
            try
            {
                var user = await UserProfileService.GetUserDoc();
                var conversation = await Repo.GetAsync<Conversation>(Conversation.CreateId(user.Id));

                //if there isnt one, create one
                if (conversation == null)
                {
                    conversation = new Conversation(user);

                    // A new conversation always lists the chat bot and the user as its two
                    // participants and starts with an empty, non-null message list, which later
                    // code relies on.
                    conversation.Participants = new List<string> { CHAT_BOT_NAME, user.Id };
                    conversation.Messages = new List<Message>();
                    await this.Repo.SaveAsync(conversation);
                }
                // server wont be able to provide us with a subject id
                else if (conversation.SubjectId == null)
                {
                    // Conversations that came from the server lack a subject id, so it is filled
                    // in locally with the user id and stored.
                    conversation.SubjectId = user?.Id;
                    await Repo.SaveAsync(conversation);
                }

                if (conversation.Messages != null)
                {
                    //userId is used to determine if a message was sent by the current user.
                    ProcessMessages(conversation.Messages, user.Id);
                }
                else
                {
                    // A stored conversation with a null message list is reset to an empty history
                    // and saved over the old one, so its earlier messages are lost.
                    Logging.Error("THIS IS A PROBLEM! DO NOT IGNORE! Messages should never be null. We are losing  a users data here. That is very bad, and we are now going to overwrite the old conversation to try to recover.");

                    conversation.Participants = new List<string> { CHAT_BOT_NAME, user.Id };
                    conversation.Messages = new List<Message>();
                    await Repo.SaveAsync(conversation);
                }

                return conversation;
            }
            catch (Exception e)
            {
                string error = "Cannot get chat document";
                LogError(error, e);
                throw new InvalidOperationException(error, e);
            }
        }


        /// <summary>
        /// Processes the message list, removing null values and flagging which messages belong to the current user.
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="userCheckId"></param>
        void ProcessMessages(List<Message> messages, string userCheckId)
        {
            // Null entries are removed first, so every message the loop sees is non-null.
            messages.RemoveAll(item => item is null);
            for (var i = 0; i < messages.Count; i++)
            {
                var message = messages[i];
                if (message != null)
                {
                    // IsUserMessage is recalculated on every load by comparing author and user
                    // ids; a message with no author is treated as not the user's.
                    message.IsUserMessage = message.AuthorId?.Equals(userCheckId) == true;
                }
            }

        }

        ///<inheritdoc/>
        public async Task SaveConversation(Conversation conversation)
        {
            try
            {
                //semaphore is for race condition on chat, where saving conversations can conflict, throwing exceptions
                await semaphoreSlim.WaitAsync().ConfigureAwait(false);
                // Saves are serialised through the static semaphore, which is shared by all
                // instances. It is separate from Lock, so a save can overlap a post.
                await this.Repo.SaveAsync(conversation);
            }
            catch (Exception e)
            {
                string error = "Cannot Save message";
                LogError(error, e);
                throw new InvalidOperationException(error, e);
            }
            finally
            {
                // Release happens in finally even if the save throws, so later saves are not
                // blocked.
                semaphoreSlim.Release();
            }
        }

    }
}
