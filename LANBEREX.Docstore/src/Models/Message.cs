using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// One chat message of a <see cref="Conversation"/>, as posted to and answered by the chat
    /// service.
    /// </summary>
    public class Message
    {
        [JsonProperty(PropertyName = "messageId")]
        public long MessageId { get; set; }

        [JsonProperty(PropertyName = "authorId")]
        public string AuthorId { get; set; }

        [JsonProperty(PropertyName = "dateTime")]
        public DateTimeOffset DateTime { get; set; }

        [JsonProperty(PropertyName = "type")]
        public EnumMessageType Type { get; set; }

        [JsonProperty(PropertyName = "attachments")]
        public List<MessageAttachment> Attachments { get; set; } = new List<MessageAttachment>();

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion { get; set; }

        [JsonProperty(PropertyName = "appLocale")]
        public string AppLocale { get; set; }

        [JsonProperty(PropertyName = "userCountry")]
        public string UserCountry { get; set; }

        /// <summary>
        /// Set on load from the author id; not stored.
        /// </summary>
        [JsonIgnore]
        public bool IsUserMessage { get; set; }

        /// <summary>
        /// The time shown above the message; not stored.
        /// </summary>
        [JsonIgnore]
        public string TimestampText { get; set; }

        /// <summary>
        /// The "..." message shown while a reply is awaited; not stored.
        /// </summary>
        [JsonIgnore]
        public bool IsResponsePlaceholder { get; set; }

        /// <summary>
        /// True when a link attachment names a workflow to start.
        /// </summary>
        public static bool HasWorkflowAttachment(Message message)
        {
            return message?.Attachments?.Any(a => a?.Type == enumAttachmentType.Link && a.BindData != null
                                                  && a.BindData.ContainsKey(enumBindingFields.WorkflowContentId.ToString())) == true;
        }
    }

    /// <summary>
    /// A part of a <see cref="Message"/>: text, a link or a choice, with its binding data.
    /// </summary>
    public class MessageAttachment
    {
        [JsonProperty(PropertyName = "type")]
        public enumAttachmentType Type { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "bindData")]
        public Dictionary<string, string> BindData { get; set; }

        [JsonProperty(PropertyName = "parentMessageId")]
        public long ParentMessageId { get; set; }

        [JsonProperty(PropertyName = "isUserSelection")]
        public bool IsUserSelection { get; set; }

        [JsonProperty(PropertyName = "engagementContext")]
        public MessageEngagementContext EngagementContext { get; set; }
    }
}
