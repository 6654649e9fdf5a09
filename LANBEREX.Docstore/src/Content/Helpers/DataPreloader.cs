/*
 * Decides whether content documents should be preloaded, using rules read from the embedded
 * PreLoadContentDef.json resource into one shared instance. A document qualifies when its own
 * Preload flag is set or its content type is in ContentTypes. It also qualifies when, by
 * reflection over its public properties, a property listed in contentFieldNames holds a true,
 * non-empty or non-null value, or a property keyed in contentFieldMaps holds the mapped value.
 * WorkflowDoc consults it while generating channels.
 */
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content.Helpers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class DataPreloader
    {
        /// <summary>
        /// Stays null while the resource is missing or blank. In that case GetInstance returns null
        /// and reads the resource again on the next call.
        /// </summary>
        public static DataPreloader _instance;

        private DataPreloader()
        {
        }

        public static DataPreloader GetInstance()
        {
            if (_instance == null)
            {
                string strContent = null;
                var assembly = Assembly.GetExecutingAssembly();
                using (var stream = assembly.GetManifestResourceStream("LANBEREX.Docstore.LibResources.PreLoadContentDef.json"))
                {
                    using (TextReader tr = new StreamReader(stream))
                    {
                        if (stream != null)
                        {
                            strContent = tr.ReadToEnd();
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(strContent))
                {
                    // Camel-case naming on the class maps JSON keys such as "contentTypes" onto
                    // ContentTypes; the other two properties already have camel-case names.
                    _instance = JsonConvert.DeserializeObject<DataPreloader>(strContent);
                }
            }
            return _instance;
        }

        public List<String> ContentTypes { get; set; }

        // Content Field Names  
        // could be an array of names, or a list of objects with a name and a single value
        public List<Object> contentFieldNames { get; set; }

        // Content Field Maps
        // Basically a KV Store of the content type, and value
        public Dictionary<String, Object> contentFieldMaps { get; set; }

        /// <summary>
        /// The explicit flag wins without any reflection. Otherwise the public properties of the
        /// runtime type are examined, so subclass properties count too.
        /// </summary>
        public Boolean ShouldPreloadDocument(ContentDocument doc)
        {
            if (doc.Preload)
            {
                return true;
            }

            return ShouldPreloadDocument(doc.ContentType, doc.GetType().GetProperties(), doc);
        }

        /// <summary>
        /// Determines if the declared document should be pre-loaded
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="docProperties"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public Boolean ShouldPreloadDocument(string contentType, PropertyInfo[] docProperties, object document)
        {
            // Does it match the content type list
            bool blPreloadContent = this.ContentTypes != null && this.ContentTypes.Contains(contentType);
            if (!blPreloadContent)
            {
                // Properties are tested in reflection order, and the loop stops at the first one
                // that qualifies, so a later property cannot reset a true result.
                foreach (var propInfo in docProperties)
                {
                    // Is it in the field name list
                    if (contentFieldNames != null && contentFieldNames.Contains(propInfo.Name))
                    {
                        // Truthiness rules: a bool is used as is, a string counts when non-empty,
                        // and anything else counts when non-null. Example: a listed string
                        // property holding "" does not qualify, but the map check below still
                        // runs.
                        var val = propInfo.GetValue(document);
                        if (val is Boolean)
                        {
                            blPreloadContent = (Boolean)val;
                        }
                        else if (val is String)
                        {
                            blPreloadContent = !String.IsNullOrEmpty((String)val);
                        }
                        else
                        {
                            blPreloadContent = val != null;
                        }
                    }

                    // Is it in the field name list as an object
                    if (!blPreloadContent && contentFieldMaps != null && contentFieldMaps.ContainsKey(propInfo.Name))
                    {
                        var val = propInfo.GetValue(document);
                        object compareValue = contentFieldMaps[propInfo.Name];

                        // valid string comparision against list
                        if (compareValue is JArray)
                        {
                            if (val != null)
                            {
                                // Matches each array entry case-insensitively. With the map value
                                // ["Featured"], a property value of "featured" qualifies and the
                                // loop ends.
                                foreach (JToken fieldVal in (JArray)compareValue)
                                {
                                    try
                                    {
                                        blPreloadContent = fieldVal.ToString().ToLower() == ((String)val).ToLower();
                                        if (blPreloadContent) break;
                                    }
                                    catch
                                    {
                                        // No action required, object was not a CString
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Scalar map values are compared with object.Equals, so the types must
                            // match as well as the values.
                            blPreloadContent = Equals(val, compareValue);
                        }
                    }

                    if (blPreloadContent)
                    {
                        break;
                    }
                }
            }

            return blPreloadContent;
        }
    }
}
