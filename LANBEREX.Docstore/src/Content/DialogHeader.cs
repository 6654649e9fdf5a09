/*
 * Turns a Contentful dialog-header entry into a program-topic item that lists the ids of its
 * linked dialogs, in array order. No content type is passed to the base setup, so ContentType
 * stays null for every header.
 */
using System.Collections.Generic;
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    public sealed class DialogHeader : ProgramTopicItem
    {
        [JsonProperty(PropertyName = "DialogIds")]
        public List<string> DialogIds { get; set; } = new List<string>();

        public DialogHeader()
        {
        }

        public DialogHeader(Contentful contentfulDoc, int i, string docId = null)
        {
            SetProgramTopicItem(contentfulDoc, i, docId: docId);
            SetDialogIdFromJObject(contentfulDoc.RawContent);
        }

        private void SetDialogIdFromJObject(JObject jObject)
        {
            var dialogs = jObject.ArrayValue("fields.dialogs", jObject.ArrayValue("dialogs"));
            if (dialogs != null)
            {
                foreach (var token in dialogs)
                {
                    // Each array element is cast to JObject, so a non-object element throws
                    // InvalidCastException.
                    var id = ((JObject)token).StringValue("sys.id");
                    DialogIds.Add(id);
                }
            }
        }
    }
}
