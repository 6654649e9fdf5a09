using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Camel casing means the properties serialize as name, value, contentContextId and
    /// parentExtensionId.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Extension : ContentDocument
    {
        /// <summary>
        /// An Id takes the form prefix + ".." + ContentId. For example, ContentId "abc" gives
        /// "ext..abc".
        /// </summary>
        public const string IdPrefix = "ext";
        private string _contentId;
        public Extension()
        {
        }
        /// <summary>
        /// After SetRaw, Id is set again from ContentId, so it carries the prefix whether or not
        /// the base class assigned ContentId.
        /// </summary>
        public Extension(JObject rawContent, System.Collections.Generic.List<string> allCountries)
        {
            this.SetRaw(rawContent, allCountries);
            this.Id = Extension.CreateId(this.ContentId);
        }

        /// <summary>
        /// Global is added before base.SetRaw runs, so whatever the base does with the country list
        /// sees it already present.
        /// </summary>
        public override void SetRaw(JObject rawContent, System.Collections.Generic.List<string> allCountries)
        {
            //Extensions should really be Global
            Countries.Add(ContentDocument.Country_Global);
            base.SetRaw(rawContent, allCountries);
            // The lookups try "fields.name", then "name", then "Fields.name". The first path found
            // wins, and null means none were present.
            Name = JsonParser.GetString(rawContent, "fields.name", JsonParser.GetString(rawContent, "name", JsonParser.GetString(rawContent, "Fields.name", null)));
            // The cast needs a JSON object at the matched path. Any other token type makes this
            // throw.
            Value = (JObject)JsonParser.GetValue(rawContent, "fields.extensionValue", (JObject)JsonParser.GetValue(rawContent, "extensionValue", (JObject)JsonParser.GetValue(rawContent, "Fields.extensionValue", null)));
            // The lookup falls back through the nested sys.id forms and then the "$ref" form. It
            // stays null when no context is linked.
            ContentContextId = JsonParser.GetString(rawContent, "fields.contentContext.sys.id",
                            JsonParser.GetString(rawContent, "Fields.contentContext.sys.id",
                            JsonParser.GetString(rawContent, "contentContext.sys.id",
                            JsonParser.GetString(rawContent, "contentContext.$ref", null)
                            )));
            ParentExtensionId = JsonParser.GetString(rawContent, "fields.parentExtension.sys.id",
                            JsonParser.GetString(rawContent, "Fields.parentExtension.sys.id",
                            JsonParser.GetString(rawContent, "parentExtension.sys.id",
                            JsonParser.GetString(rawContent, "parentExtension.$ref", null)
                            )));
        }

        /// <summary>
        /// Every assignment to ContentId rebuilds Id, so the two can only get out of step if Id is
        /// set directly afterward.
        /// </summary>
        public override string ContentId {
            get => _contentId;
            set
            {
                _contentId = value;
                Id = Extension.CreateId(_contentId);
            }
        }

        public string Name { get; set; }

        public JObject Value { get; set; }

        public string ContentContextId { get; set; }

        public string ParentExtensionId { get; set; }

        public override void MergeContent(ContentDocument newExtensionD)
        {
            base.MergeContent(newExtensionD);
            // A document of any other type gets only the base merge. None of the extension fields
            // are touched.
            if (!(newExtensionD is Extension newExtension))
            {
                return;
            }
            //We only want to update the version from extensions because 
            //other versions will be from Contentful API which we do not control
            ContentRevision = newExtension.ContentRevision;
            Name = newExtension.Name;
            Value = newExtension.Value;
            ContentContextId = newExtension.ContentContextId;
            ParentExtensionId = newExtension.ParentExtensionId;
        }
        public static string CreateId(string contentId)
        {
            return Extension.IdPrefix + ".." + contentId;
        }

        /// <summary>
        /// This returns true whenever the key exists, even if its token is JSON null. With a null
        /// Value it returns false.
        /// </summary>
        public bool TryGetValueString(string key, out string output)
        {
            if (Value!=null && Value.TryGetValue(key, out JToken val))
            {
                output = val?.ToString();
                return true;
            }
            output = null;
            return false;
        }

        /// <summary>
        /// Tries to get the string value of a key based on the key name. 
        /// If the key is not present it returns null.
        /// If you would prefer to have the status tell you if it has the value you can use TryGetValueString instead which returns a boolean value.
        /// TryGetValueString is prefered as this method does not tell you if the value was found.
        /// 
        /// The main reason for not returning String.Empty is that if anyone checks String.IsNullOrEmpty it will end up returning true for both.
        /// This allows you to see the difference between when something exists and when it doesn't.
        /// </summary>
        /// <param name="key">String Name of the key to retrieve</param>
        /// <returns>String value of key or null is the key is not present</returns>
        public string GetValueString(string key)
        {
            string output = null;

            if (TryGetValueString(key, out output))
            {
                return output;
            }
            else
            {
                return null;
            }
        }

    }
}
