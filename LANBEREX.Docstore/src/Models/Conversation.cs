/*
 * Keeps one conversation document per user, because the id is built from the user id alone. A
 * second Conversation for the same user therefore gets the same id. Participants and Messages
 * start out null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A user's chat with the coach, with ids of the form "cnv..userId".
    /// </summary>
    public class Conversation : DocBaseModel
    {
        public const string IdPrefix = "cnv";

        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            return $"{IdPrefix}{IdSeparator}{userId}";
        }

        public Conversation()
        {
        }

        /// <summary>
        /// A null user makes CreateId throw ArgumentNullException before the user.Id read below is
        /// reached.
        /// </summary>
        public Conversation(IdmUser user)
        {
            Id = CreateId(user?.Id);
            SubjectId = user.Id;
        }

        [JsonProperty(PropertyName = "participants")]
        public List<string> Participants { get; set; }

        [JsonProperty(PropertyName = "messages")]
        public List<Message> Messages { get; set; }
    }
}
