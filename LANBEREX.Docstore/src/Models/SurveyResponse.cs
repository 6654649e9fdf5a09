/*
 * Stores one user's answers to a questionnaire as a FHIR QuestionnaireResponse. The response's
 * Authored element serves as the timestamp: the id is built from it, and the TimeStamp property
 * and TimeStampPath both point there. AddResponse turns each SurveyResponseEntry into a response
 * item, and GetResponses turns the items back into entries. Both share one JSON settings object so
 * that custom data is written and read the same way. All entries in one response must share a
 * single group id, which is held in the resource's Identifier.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using LANBEREX.Docstore.Internal;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// SurveyResponse object ties a response to a survey to an Idm User.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class SurveyResponse : FhirEvent<QuestionnaireResponse>
    {
        public const string UriBase = "http://fhir.vendor.example/fhir/SurveyResponse";
        /// <summary>
        /// Extension URI on each response item that holds the entry's CustomData as a JSON string.
        /// </summary>
        public const string UriAnswerExtraData = UriBase + "#ResponseExtraData";
        public const string IdPrefix = "svyr";

        public static string CreateId(IdmUser user, DateTimeOffset timestamp)
        {
            // Only UtcTicks is used, so two timestamps for the same instant with different offsets
            // give the same id. Any two responses from one user at the same trimmed instant share
            // an id.
            string uuid = timestamp.TrimNanoseconds().UtcTicks.ToString();
            return CreateId(user, uuid);
        }

        public static string CreateId(IdmUser user, string uuid)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            if (uuid == null)
            {
                throw new ArgumentNullException(nameof(uuid));
            }
            // The result reads "svyr..", then the user id, then IdSeparator, then the uuid. This
            // matches the prefix that IsSurveyResponseId checks.
            return IdPrefix + ".." + user.Id + IdSeparator + uuid;
        }

        public static new bool IsSurveyResponseId(string id) => (id != null) && id.StartsWith("svyr..",StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// used for safe-serializing questions with arbitarry types in IEnumerables
        /// </summary>
        private Newtonsoft.Json.JsonSerializerSettings serializerSettings = new Newtonsoft.Json.JsonSerializerSettings()
        {
#pragma warning disable S1874 // "DateParseHandling" is obsolete, but we need that functionality
            DateParseHandling = DateParseHandling.DateTimeOffset,
#pragma warning restore S1874
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
        };

        /// <summary>
        /// parameterless constructor for the sake of serializing
        /// </summary>
        public SurveyResponse()
        {
        }

        public SurveyResponse(IdmUser user, string questionnaireId, DateTimeOffset timestamp) 
            : base(user, InitResponse(user, questionnaireId, timestamp))
        {
        }

        /// <summary>
        /// CreateId runs before user.GetFhirResourceReference, so a null user raises
        /// ArgumentNullException here. The new response starts in progress, with its authored time
        /// set to the given timestamp.
        /// </summary>
        protected static QuestionnaireResponse InitResponse(IdmUser user, string questionnaireId, DateTimeOffset timestamp)
        {
            var qr = new QuestionnaireResponse();
            qr.Id = CreateId(user, timestamp);
            qr.Status = QuestionnaireResponse.QuestionnaireResponseStatus.InProgress;
            qr.LanguageElement = FhirHelper.Language.Codes.EnglishUSA;
            qr.Source = user.GetFhirResourceReference();
            qr.AuthoredElement = new FhirDateTime(timestamp);
            return qr;
        }

        //SurveyResponse gets it's timestamp from its payload, not bucketed property, so this needs to be overriden.
        [JsonProperty("timestamppath")]
        public override string TimeStampPath {
            // The getter ignores whatever was assigned and always points at the authored field of
            // the payload, while the setter still passes the value on to the base.
            get => "fhirobject.authored"; //force!
            set => base.TimeStampPath = value;
        }

        //likewise, this will probably never be seen, but a survey response isn't generated from a dedicated device
        //so I've decided to override only protect against the illogical being put in here.
        [JsonProperty("sourcedevicerefpath")]
        public override string SourceDeviceReferencePath {
            // This auto-property keeps its own value, separate from any storage in the base
            // implementation.
            get;
            set;
        }

        public override DateTimeOffset? TimeStamp
        {
            get
            {
                var authored = FhirResource?.AuthoredElement;
                // The authored element is converted using the local zone's current UTC offset. The
                // result is null when there is no resource or no authored value.
                return authored?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
            }
            set
            {
                if (value != null)
                {
                    // Milliseconds are trimmed before storing, so reading TimeStamp back loses the
                    // sub-second part.
                    var dt = new FhirDateTime(value.Value.TrimMilliseconds()); // silly fhir conversions
                    FhirResource.AuthoredElement = dt;
                }
                else
                {
                    FhirResource.AuthoredElement = null;
                }
            }
        }

        /// <summary>
        /// A null entry is ignored without error. A missing group or question id throws before the
        /// resource is changed.
        /// </summary>
        public void AddResponse(SurveyResponseEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            // FhirResource.Item may not be created
            if (entry.GroupId == null)
            {
                throw new ArgumentException("Entry group identifier cannot be null");
            }

            if (entry.QuestionId == null)
            {
                throw new ArgumentException("Entry question identifier cannot be null");
            }
            
            if (FhirResource.Identifier == null)
            {
                // The first entry fixes the response's group id. Any later entry with a different
                // group id is rejected with nothing changed.
                FhirResource.Identifier = new Identifier()
                {
                    ElementId = entry.GroupId
                };
            }
            else if (FhirResource.Identifier.ElementId != entry.GroupId)
            {
                throw new ArgumentException("Cannot add entry to existing response with mismatched Group identifiers");
            }

            if (FhirResource.Item == null)
            {
                FhirResource.Item = new List<QuestionnaireResponse.ItemComponent>();
            }

            var response = new QuestionnaireResponse.ItemComponent()
            {
                ElementId = entry.QuestionId,
                Text = entry.Prompt,
                Answer = new List<QuestionnaireResponse.AnswerComponent>()
            };

            if (entry?.CustomData != null) // store custom fhir object serialized to string
            {
                // CustomData is saved as a JSON string extension. GetResponses reads it back as
                // Dictionary<string, object>, so its original type is not restored.
                var customJson = Newtonsoft.Json.JsonConvert.SerializeObject(entry.CustomData, serializerSettings);
                response.SetExtension(UriAnswerExtraData, new FhirString(customJson));
            }

            if (entry.Answers != null)
            {
                foreach (var answer in entry.Answers)
                {
                    var comp = new QuestionnaireResponse.AnswerComponent()
                    {
                        Value = new FhirString(answer)
                    };
                    // Every answer is wrapped as a FhirString in the order given, and the item's
                    // Answer list is created even when there are no answers.
                    response.Answer.Add(comp);
                }
            }

            // Items are matched by question id. Adding an entry for a question already present
            // replaces that item in its place, so the latest entry wins and the order is kept.
            var existingIdx = FhirResource.Item.FindIndex(qc => qc.ElementId == entry.QuestionId);
            if (existingIdx >= 0)
            {
                FhirResource.Item[existingIdx] = response;
            }
            else
            {
                FhirResource.Item.Add(response);
            }
        }

        public List<SurveyResponseEntry> GetResponses()
        {
            var items = FhirResource?.Item;
            if (items == null)
            {
                // A response with no item list yields null, not an empty list.
                return null;
            }
            var result = new List<SurveyResponseEntry>();
            foreach(var item in items)
            {
                var entry = new SurveyResponseEntry()
                {
                    GroupId = FhirResource.Identifier.ElementId,
                    QuestionId = item.ElementId,
                    Prompt = item.Text
                };

                string customDataStr = item.GetStringExtension(UriAnswerExtraData); // find and get extra data as string
                if (customDataStr != null) // deserialize extra data from string if found.
                {
                    // The shared settings parse date strings inside the custom data as
                    // DateTimeOffset values.
                    var customData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Object>>(customDataStr, serializerSettings);
                    entry.CustomData = customData;
                }

                var answers = item.Answer;
                if (answers != null)
                {
                    entry.Answers = new List<string>();
                    foreach (var ans in answers)
                    {
                        // An answer whose value is not a FhirString yields a null string in the
                        // list, so answer positions are kept.
                        var stringVal = (ans.Value as FhirString)?.ToString();
                        entry.Answers.Add(stringVal);
                    }
                }
                result.Add(entry);
            }
            return result;
        }
    }
}
