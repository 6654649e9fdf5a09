using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;

using Hl7.Fhir.Model;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Simplistic message class for a chat-like exchange with a user.  Stores the information in FHIR format.
    /// </summary>
    public class ChatMessage : FhirDocument<Communication>, IEvent
    {

        #region - FHIR constants

        public const string UriBase = "http://www.bd.com/fhir/Communication";

        // Resource Extensions
        public const string UriTag = "http://www.bd.com/fhir/Communication#Tag";

        public const string UriCategory = "http://www.bd.com/fhir/Communication#Category";

        public const string UriCyranoSourceRule = "http://www.bd.com/fhir/Communication#CyranoSourceRule";

        public const string UriCyranoSequenceNumber = "http://www.bd.com/fhir/Communication#CyranoSequenceNumber";

        public const string IdPrefix = "cht";

        #endregion


        #region - Create Id

        /// <summary>
        /// Create a Communication resource Id based on the sender, the optional Cyrano source and sequence number, and the timestamp.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="reciever"></param>
        /// <returns></returns>
        private static string CreateId(ResourceReference sender, ResourceReference reciever, DateTimeOffset timestamp,
            string cyrSource = null, int? cyrSequenceNumber = null)
        {
            // The ID starts with the literal "cht.." rather than IdPrefix; IsChatMessageId matches
            // this exact prefix, so both must change together.
            string id = $"cht..{sender.GetCouchbaseId()}";

            // Source and sequence are only folded into the ID when both are present; with either
            // missing, the ID is prefix, sender and ticks alone.
            if (cyrSource != null && cyrSequenceNumber != null)
            {
                id += $"{IdSeparator}{cyrSource}{IdSeparator}{cyrSequenceNumber}";
            }

            // UTC ticks make the ID independent of the offset: two timestamps for the same instant
            // in different zones give the same ID, so one sender at one instant maps to one record
            // unless a source and sequence number tell them apart.
            id += $"{IdSeparator}{timestamp.UtcTicks.ToString()}";

            return id;
        }

        #endregion


        /// <summary>
        /// Given an ID, is this a chat message ID?
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsChatMessageId(string id)
        {
            // Matching ignores case, so "CHT..x" also counts as a chat message ID.
            return (id != null && id.StartsWith("cht..", StringComparison.OrdinalIgnoreCase));
        }

        public ChatMessage()
            : base()
        {
        }

        /// <summary>
        /// Communication Resource: Convert our original model class to a FHIR version that can be persisted.
        /// </summary>
        /// <param name="subject">We are getting 2 data types because FhirHelper.GetFhirResourceReference() returns the non-attributable Reference</param>
        /// <param name="cyrSourceRule">The source rule identified for the message (only supported for sender Id = Cyrano, and always null for other sender Ids)</param>
        /// <param name="cyrSequenceNumber">The intended order to display a message within a session</param>
        public ChatMessage(IdmUser subject, ResourceReference sender, ResourceReference recipient, string message, DateTimeOffset timestamp, string cyrSource = null, int? cyrSequenceNumber = null)
            : this(subject.GetFhirResourceReference(subject.Id), sender, recipient, message, timestamp, cyrSource, cyrSequenceNumber)
        {
        }

        public ChatMessage(ResourceReference subject, ResourceReference sender, ResourceReference recipient, string message, DateTimeOffset timestamp, string cyrSource = null, int? cyrSequenceNumber = null)
            : this(InitResource(subject, sender, recipient, message, timestamp, cyrSource, cyrSequenceNumber))
        {
        }

        /// <summary>
        /// Rebuilds the model from a stored resource; Subject must be set, since its ID is read
        /// here without a null check.
        /// </summary>
        public ChatMessage(Communication com)
            : base(com)
        {
            Id = FhirResource.Id;
            SubjectId = FhirResource.Subject.GetCouchbaseId();
        }

        /// <summary>
        /// Given the subject, sender and recipient references, create the FHIR resource instance
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="sender"></param>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <param name="cyrSource"></param>
        /// <param name="cyrSequenceNumber"></param>
        /// <returns></returns>
        private static Communication InitResource(ResourceReference subject, ResourceReference sender, ResourceReference recipient, string message, DateTimeOffset timestamp, string cyrSource = null, int? cyrSequenceNumber = null)
        {
            var com = new Communication();

            // The ID is built from the untrimmed timestamp, while Sent below stores the trimmed
            // one, so ticks in the ID can differ slightly from the stored time.
            com.Id = CreateId(sender, recipient, timestamp, cyrSource, cyrSequenceNumber);
            com.LanguageElement = FhirHelper.Language.Codes.EnglishUSA;
            com.Status = EventStatus.InProgress;

            // 1.)  Sender: subject or user who is authoring the notification (attributable).  Can also be a sender via a *Cyrano* agent.
            // 2.)  Recipient: message recipients (attributable) e.g. sender
            com.Sender = sender; // inflate the Reference instance from our account FHIR instance
            // Only one recipient is stored; RecipientId and RecipientDisplayName read the first
            // entry alone.
            com.Recipient = new List<ResourceReference>() { recipient };

            //  Category: message categories (attributable).  Yes, these can be user-specified OR mobile app generated.  (Not supporting custom categories atm.)
            com.Category = new List<CodeableConcept>() { FhirHelperCommunication.CategoryCodeableConcepts.Notification };

            // Medium.
            com.Medium = new List<CodeableConcept>() { FhirHelperCommunication.MediumCodeableConcepts.Remote, FhirHelperCommunication.MediumCodeableConcepts.OnlineWritten };

            // Subject: identifying the focus of the message
            com.Subject = subject;

            // Typed message content payload
            com.Payload = new List<Communication.PayloadComponent>()
            {
                new Communication.PayloadComponent()
                {
                    // The payload always has exactly one entry; the Payload property indexes entry
                    // 0 and assumes it exists.
                    Content = new FhirString(message)
                }
            };

            // Explicitly set the UTC time as dictated at function call, noting that FHIR Parsing Exception is thrown with nanosecond-precise timestamps
            com.SentElement = new FhirDateTime(timestamp.TrimNanoseconds());

            if (cyrSource != null)
            {
                com.SetStringExtension(UriCyranoSourceRule, JsonConvert.SerializeObject(cyrSource));
            }
            if (cyrSequenceNumber != null)
            {
                com.SetIntExtension(UriCyranoSequenceNumber, cyrSequenceNumber.Value);
            }

            return com;
        }

        /// <summary>
        /// Shortcut property for the message payload
        /// </summary>
        [JsonIgnore]
        public string Payload
        {
            // Yields null when the content is not a plain string; throws if the payload list is
            // empty.
            get { return (FhirResource.Payload[0].Content as Hl7.Fhir.Model.FhirString)?.ToString(); }
            set { FhirResource.Payload[0].Content = new Hl7.Fhir.Model.FhirString(value); }
        }

        [JsonProperty("timestamppath")]
        public string TimeStampPath
        {
            get
            {
                // Fixed JSON path to the sent time in the stored document; the setter discards
                // input so deserialization cannot change it.
                return "fhirobject.sentElement";
            }

            set
            {
                //no op
            }
        }

        /// <summary>
        /// Shortcut property for the messages timestamp
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset? TimeStamp
        {
            get
            {
                // Null when no sent time is stored, which the sorter and display formatting both
                // treat as a valid state.
                return FhirResource.SentElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
            }
            private set
            {
                if (FhirResource != null)
                {
                    if (value != null && value.HasValue)
                    {
                        // Trimmed for the same reason as in InitResource, so a timestamp set later
                        // parses as well.
                        var trimmedValue = (value.Value).TrimNanoseconds();
                        FhirResource.SentElement = new FhirDateTime(trimmedValue);
                    }
                    else
                    {
                        FhirResource.SentElement = null;
                    }
                }
            }
        }

        [JsonIgnore]
        public string TimeStampStringNoTZ
        {
            get
            {
                if (TimeStamp == null)
                {
                    return null;
                }

                // Compared against local midnight, so "today" follows the server's time zone and
                // culture.
                var now = DateTimeOffset.Now;

                var today = now.Date;

                string time = TimeStamp?.ToString("t");

                // Messages from today show the short time only, e.g. "3:45 PM".
                if (TimeStamp >= today)
                {
                    return time;
                }

                if (TimeStamp != null && today.Year == TimeStamp.Value.Year)
                {
                    // Within the same calendar year and under 7 days back, the weekday name is
                    // shown, e.g. "Monday, 3:45 PM"; across a new year this test is skipped and
                    // the short date is used.
                    if ((today.DayOfYear - TimeStamp.Value.DayOfYear) < 7)
                    {
                        return TimeStamp?.ToString("dddd") + ", " + time;
                    }
                }

                // Older messages show short date plus time, e.g. "1/5/2023, 3:45 PM" in en-US.
                return TimeStamp?.ToString("d") + ", " + time;
            }
        }

        [JsonIgnore]
        public string SourceDeviceDocId
        {
            get { return null; }
        }

        [JsonProperty("sourcedevicerefpath")]
        public string SourceDeviceReferencePath
        {
            get { return null; }
        }

        [JsonIgnore]
        public string RecipientId
        {
            get
            {
                return ToSenderOrRecipientId(FhirResource.Recipient?.FirstOrDefault());
            }
        }

        [JsonIgnore]
        public string SenderId
        {
            get
            {
                return ToSenderOrRecipientId(FhirResource.Sender);
            }
        }

        [JsonIgnore]
        public string RecipientDisplayName
        {
            // Throws when the recipient list is null or empty, unlike RecipientId, which returns
            // null.
            get { return FhirResource.Recipient[0]?.Display; }
        }

        [JsonIgnore]
        public string SenderDisplayName
        {
            get { return FhirResource?.Sender?.Display; }
        }

        [JsonIgnore]
        public bool IsSentBySubject
        {
            get
            {
                // A message without a subject never counts as sent by the subject, even when the
                // sender ID is also null.
                return SubjectId == SenderId && SubjectId != null;
            }
        }

        [JsonIgnore]
        public bool IsSentByCyrano
        {
            get
            {
                var fromRef = FhirResource?.Sender;
                // Matches "cyrano" anywhere in the display name or reference, ignoring case, so
                // any sender whose name contains it is treated as the agent.
                return fromRef != null &&
                       ((fromRef.Display != null && fromRef.Display.ToLowerInvariant().Contains("cyrano")) ||
                       (fromRef.Reference != null && fromRef.Reference.ToLowerInvariant().Contains("cyrano")));
            }

        }

        /// <summary>
        /// Machine-readable tag that can be used as a generic way to communicate with the UI.
        /// </summary>
        [JsonIgnore]
        public string Tag
        {
            get { return FhirResource?.GetStringExtension(UriTag); }
            set { FhirResource?.SetStringExtension(UriTag, value); }
        }

        [JsonIgnore]
        public string Category
        {
            get { return FhirResource?.GetStringExtension(UriCategory); }
            set { FhirResource?.SetStringExtension(UriCategory, value); }
        }

        /// <summary>
        /// While Sender and Recipient values are stored as URI, the primary sender value can be translated to an ID and DSD key
        /// </summary>
        public static string ToSenderId(IdmUser user)
        {
            return (ToSenderOrRecipientId(user.GetFhirResourceReference(user.Id)));
        }

        /// <summary>
        /// While Sender and Recipient values are stored as URI, the primary sender value can be translated to an ID and DSD key
        /// </summary>
        /// <param name="resref"></param>
        /// <returns></returns>
        public static string ToSenderOrRecipientId(ResourceReference resref)
        {
            if (resref == null)
            {
                return null;
            }
            return (resref.GetCouchbaseId());
        }

        [JsonIgnore]
        public string CyranoSourceRule
        {
            get
            {
                var jsonAsString = FhirResource.GetStringExtension(UriCyranoSourceRule);
                return jsonAsString == null ? null : JsonConvert.DeserializeObject<string>(jsonAsString);
            }

            set
            {
                // The value is stored JSON-encoded, so a rule "abc" is saved as "\"abc\"", while
                // the getter decodes it back to the original value.
                var jsonAsString = value == null ? null : JsonConvert.SerializeObject(value);
                FhirResource?.SetStringExtension(UriCyranoSourceRule, jsonAsString);
            }
        }

        [JsonIgnore]
        public int? CyranoSequenceNumber
        {
            get
            {
                return FhirResource?.GetIntExtension(UriCyranoSequenceNumber);
            }

            set
            {
                // Setting null leaves any existing sequence number in place rather than clearing
                // it.
                if (value != null)
                {
                    FhirResource?.SetIntExtension(UriCyranoSequenceNumber, value.Value);
                }
            }
        }

        #region - Internal Helpers and Adapters

        /// <summary>
        /// Helper to sorting a collection of Messages, sorting by the timestamp with a safe edge case failover
        /// </summary>
        public class ByDateSorter : IComparer<ChatMessage>
        {
            private bool _isAscending;

            public ByDateSorter(bool isAscending)
            {
                _isAscending = isAscending;
            }

            public int Compare(ChatMessage x, ChatMessage y)
            {
                // Both messages must be non-null; only their timestamps may be missing.
                var retVal = CompareTimeStamp(x.TimeStamp, y.TimeStamp);

                if (!_isAscending)
                {
                    // Descending order negates the result, so messages without a timestamp move
                    // from first to last.
                    return -retVal;
                }
                else
                {
                    return retVal;
                }
            }

            private int CompareTimeStamp(DateTimeOffset? first, DateTimeOffset? second)
            {
                // A missing timestamp sorts before any present one in ascending order; two missing
                // ones are equal.
                if (!first.HasValue)
                {
                    if (!second.HasValue)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (!second.HasValue)
                {
                    return 1;
                }
                else
                {
                    return DateTimeOffset.Compare(first.Value, second.Value);
                }
            }

        }

        #endregion

    }
}
