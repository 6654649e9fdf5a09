/*
 * Converts model objects to and from dictionaries of values that Couchbase Lite can store, using
 * reflection over each object's properties. On write, ToJsonDictionary works out a key for each
 * readable property. Native values are stored as they are, the first matching converter transforms
 * other values, and anything left becomes a JToken; floats inside the FHIR payload are then
 * rewritten as strings. On read, PopulateFromJsonDictionary works out keys with the same rules but
 * without lowercasing. It can rewrite older FHIR shapes in place, then sets each property through
 * a chain of strategies, ending in a plain JSON round trip if an exception occurs. The converter
 * list and the two upgrade flags are static, so they are shared by every caller in the process.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Logging;
using LANBEREX.Docstore.Serialization.Json;
using LANBEREX.Docstore.Models;

namespace LANBEREX.Docstore.Serialization
{
    /// <summary>
    /// Stateless apart from its static fields, so the write and read paths can be called from
    /// anywhere without creating an instance; changing the static flags or the converter list
    /// affects every later call.
    /// </summary>
    public static class CouchbaseSerializer
    {
        /// <summary>
        /// serializers for CB Objects types
        /// </summary>
        [JsonIgnore]
        static List<ICouchbaseConverter> CBConverters = new List<ICouchbaseConverter>()
            {
                new DateTimeOffsetCBConverter(),
                new DateTimeCBConverter(),
                new DecimalCBConverter(),
                new GuidCBConverter(),
                new UnsignedLongCBConverter(),
                new NumberCBConverter(),
                new FhirCBConverter()
            };

        /// <summary>
        /// Return the first known CB converter for the given type.
        /// </summary>
        /// <param name="converter">If returning true, the converter capable of handling the conversion is passed back.  If returning false, its value is unknown.</param>
        /// <param name="objectType">Type to find a converter for.</param>
        /// <param name="settings">Json settings</param>
        /// <returns>True when a converter was found, false otherwise.</returns>
        static bool TryGetFirstConverter(out ICouchbaseConverter converter, Type objectType, JsonSerializerSettings settings = null)
        {
            // Every converter is asked, but only the first match is used, so the order of
            // CBConverters decides the winner when two converters accept the same type. The
            // DateTimeOffset converter is listed first and the FHIR converter last.
            List<ICouchbaseConverter> converters = CBConverters
            .Where(c => c.CanConvert(objectType, settings))
            .ToList();

            // An empty match list means no converter applies; the caller then falls back to JToken
            // handling on write, or to the remaining strategies on read.
            if (converters == null || !converters.Any())
            {
                // The out parameter must be assigned on every path, so it is set to null before
                // reporting failure.
                converter = null;
                return false;
            }

            // Takes the earliest converter in list order; the list is known to be non-empty here.
            converter = converters.FirstOrDefault();
            return true;
        }

        /// <summary>
        /// CouchbaseLite native types.  Used to determine if value can be saved to CB document without translation.  
        /// Note: The Noda TimeStamp (used for FHIR dates and times) is not native, and needs special handling in the converter.
        /// </summary>
        static List<Type> nativeTypes = new List<Type>()
            {
                typeof(byte),
                typeof(sbyte),
                typeof(ushort),
                typeof(short),
                typeof(uint),
                typeof(int),
                typeof(long),
                typeof(string),
                typeof(bool),
                typeof(float),
                typeof(double)
            };

        /// <summary>
        /// SWITCH to true when time to run background updater to convert FHIR R3 to R4.  
        /// Otherwise, deserializing to R4 can fail - Example:  deserializing Period.Start in HealthPlatformDevice which is
        /// type FhirDateTime will fail if not R4 converted.
        /// </summary>
        public static bool IsFhirR4UpgradeRequired
        {
            // Process-wide switch read by PopulateFromJsonDictionary; while true, every populated
            // model of a matching type gets the R3-to-R4 dictionary rewrites before its property
            // is set.
            get; set;
        } = false;

        /// <summary>
        /// Set to true to apply the FHIR R3 to R4 conversion to documents whose read has failed.
        /// </summary>
        public static bool IsFhirR4UpgradeRequiredForFailedDocs
        {
            // In the shown code this flag enables exactly the same rewrite block as
            // IsFhirR4UpgradeRequired; either one being true is enough.
            get; set;
        } = false;

        /// <summary>
        /// Helper method to determine if given instance is a CBL native supported type.
        /// </summary>
        /// <param name="value">Value to evaluate as being CBL natively supported type.</param>
        /// <returns>True when CBL type, false otherwise.</returns>
        static bool IsNativeCblType(object value)
        {
            // A null property value is stored as null rather than being sent to a converter or to
            // JToken.FromObject.
            if (value == null)
                return true;   //null is supported.
            // Boxed values are tested by exact type, so ulong, decimal, char, DateTime and Guid
            // are not native here and go to the converters instead. A nullable int that holds a
            // value boxes as a plain int and matches the int check below.
            if (value is byte)
                return true;
            if (value is sbyte)
                return true;
            if (value is ushort)
                return true;
            if (value is short)
                return true;
            if (value is uint)
                return true;
            if (value is int)
                return true;
            if (value is long)
                return true;
            if (value is string)
                return true;
            if (value is bool)
                return true;
            if (value is float)
                return true;
            if (value is double)
                return true;
            // Anything not matched above, including enums and collections, is not native and needs
            // a converter or JToken conversion.
            return false;
        }

        /// <summary>
        /// Helper method to determine if given type is a CBL native supported type.
        /// </summary>
        /// <param name="type">Type to evaluate.</param>
        /// <returns>True when CBL type, false otherwise.</returns>
        static bool IsNativeCblType(Type type)
        {
            // Matches the exact type only, so int? is not in the list; that is why the read path
            // also checks the underlying type of nullable properties.
            return nativeTypes.Contains(type);
        }

        /// <summary>
        /// Return a <see cref="IDictionary{String,Object}"/> representation of this object, 
        /// serialized to property types that Couchbase natively supports which only includes properties
        /// marked with a <see cref="JsonPropertyAttribute"/>.  By default, this also converts
        /// to lowercase which is a requirement for indexing and querying certain types of values
        /// in Couchbase Lite.
        /// </summary>
        /// <param name="serializeAll">True to serialize all properties.</param>
        /// <param name="lowercasePropertyNames">True to make all property names lowercase.</param>
        /// <returns>The <see cref="IDictionary{String,Object}"/> instance.</returns>
        public static IDictionary<string, object> ToJsonDictionary(object docBaseModel, bool serializeAll, bool lowercasePropertyNames)
        {
            // A null model yields null rather than an empty dictionary.
            if (docBaseModel == null) return null;
            // Reassigned on every iteration by one of the three naming branches below, so no value
            // carries over between properties.
            string propertyName = "";

            var dict = new Dictionary<string, object>();
            // Reflection runs over the runtime type, so a derived model's own properties are
            // included even when it is passed as object.
            var properties = docBaseModel.GetType().GetRuntimeProperties();
            var jsonClass = docBaseModel.GetType().GetCustomAttribute<JsonObjectAttribute>();
            // Camel casing is used only when the class carries JsonObject with
            // CamelCaseNamingStrategy; other naming strategies fall through to the CLR property
            // name.
            var usesCamelCase = jsonClass != null && jsonClass.NamingStrategyType == typeof(CamelCaseNamingStrategy);

            object currentValue = null;
            // The write-side FHIR settings and the custom serializer are created fresh on each
            // call and shared by every property in this loop.
            var cblJsonSettings = FhirJsonConverter.CreateFhirJsonSerializerSettingsWrite();
            CouchbaseJsonSerializer jsonConvertSerializer = new CouchbaseJsonSerializer();

            foreach (var property in properties)
            {
                // Write-only properties have no value to store and are skipped.
                if (!property.CanRead) continue;
                // JsonIgnore properties are dropped unless serializeAll is true; the read path
                // skips them unconditionally.
                if (property.GetCustomAttribute(typeof(JsonIgnoreAttribute)) != null && !serializeAll) continue;

                // Indexing Fix
                var jsonPropertyAttr = property.GetCustomAttribute(typeof(JsonPropertyAttribute)) as JsonPropertyAttribute;

                // An explicit JsonProperty name always wins. Otherwise, with camel casing,
                // "PatientId" becomes "patientId"; without it the CLR name is used unchanged.
                if (jsonPropertyAttr != null && jsonPropertyAttr.PropertyName != null)
                    propertyName = jsonPropertyAttr.PropertyName;
                else if (usesCamelCase)
                    propertyName = $"{char.ToLowerInvariant(property.Name[0])}{property.Name.Substring(1)}";
                else
                    propertyName = property.Name;

                // Lowercasing happens after the name is resolved, so explicit JsonProperty names
                // are lowercased too; for example "FhirObject" becomes "fhirobject".
                // Dictionary.Add throws if two properties end up with the same key.
                if (lowercasePropertyNames == true)
                    propertyName = propertyName.ToLower();

                // Any exception thrown by a property getter propagates out of this method.
                currentValue = property.GetValue(docBaseModel);

                // Native values, including null, go into the dictionary untouched.
                if (IsNativeCblType(currentValue))
                {
                    dict.Add(propertyName, currentValue);
                    continue;
                }

                // The converter is chosen by the runtime type of the value, not the declared
                // property type, so an object-typed property holding a DateTime still uses the
                // DateTime converter.
                if (currentValue != null && TryGetFirstConverter(out ICouchbaseConverter conv, currentValue.GetType(), cblJsonSettings))
                {
                    // Whatever ToCB returns is stored, including null.
                    object converted = conv.ToCB(currentValue, cblJsonSettings);
                    dict.Add(propertyName, converted);
                    continue;
                }

                // Reached only with a non-null value that no converter handles; the custom
                // serializer turns it into a JToken that is stored as is.
                JToken jToken = JToken.FromObject(currentValue, jsonConvertSerializer);
                dict.Add(propertyName, jToken);
            }

            // After all properties are added, the FHIR payload is looked up by the exact key
            // "fhirobject", then by "embeddedOnly" if the first key is absent or null.
            dict.TryGetValue("fhirobject", out object fhirObject);
            if (fhirObject == null)
                dict.TryGetValue("embeddedOnly", out fhirObject);

            // Only a JObject or JArray payload is post-processed; payloads produced by a converter
            // as some other type are left as they are.
            if (fhirObject is JContainer)
            { // https://github.com/couchbase/couchbase-lite-net/issues/652 - Cache for data ingestion
                // Walks every JObject in the tree, including the root, and picks properties whose
                // value is a float token. Floats that sit directly inside arrays are not
                // properties and are not visited.
                foreach (JProperty prop in (fhirObject as JContainer).DescendantsAndSelf().OfType<JObject>().SelectMany(o => o.Properties().Where(p => p.Value.Type == JTokenType.Float)))
                {
                    // A float such as 1.25 is replaced by the string "1.25", formatted with the
                    // invariant culture; if it cannot be parsed as a decimal, its plain ToString
                    // text is stored instead.
                    if (decimal.TryParse(prop.Value.ToString(), out decimal decValue))
                        prop.Value = decValue.ToString(CultureInfo.InvariantCulture);
                    else
                        prop.Value = prop.Value.ToString();
                }
            }

            // Returns the concrete Dictionary; nested values may be native values, converter
            // output or JTokens.
            return dict;
        }

        /// <summary>
        /// Return a <see cref="IDictionary{String,Object}"/> representation of this object, 
        /// serialized to property types that Couchbase natively supports which only includes properties
        /// marked with a <see cref="JsonPropertyAttribute"/>.
        /// </summary>
        /// <returns>The <see cref="IDictionary{String,Object}"/> instance.</returns>
        public static IDictionary<string, object> ToJsonDictionary(DocBaseModel docBaseModel)
        {
            // Null input short-circuits to null before any member access on the model.
            if (docBaseModel == null) return null;
            // Passes false for serializeAll and for lowercasePropertyNames.
            return docBaseModel.ToJsonDictionary(false, false);
        }

        /// <summary>
        /// Return a <see cref="IDictionary{String,Object}"/> representation of this object, 
        /// serialized to property types that Couchbase natively supports including all properties.   This only works on properties marked as settable.  Properties without set are ignored.
        /// </summary>
        /// <returns>The <see cref="IDictionary{String,Object}"/> instance.</returns>
        public static IDictionary<string, object> SerializeAllToJsonDictionaryLowercase(DocBaseModel docBaseModel)
        {
            // Uses the reflective overload with both flags true, so JsonIgnore properties are
            // included and every key is lowercased.
            return ToJsonDictionary(docBaseModel, true, true);
        }

        /// <summary>
        /// Create a new object of the same type as this object, populating its property contents 
        /// with the specified dictionary.  This is used to populate the contents of an object that
        /// has been deserialized, and for which we have no other way of populating the actual object
        /// values.
        /// </summary>
        public static T CreateAndPopulateFromJsonDictionary<T>(IDictionary<string, object> dict) where T : DocBaseModel, new()
        {
            // The new() constraint lets the model be built here; properties whose keys are missing
            // keep the values set by T's constructor.
            T docBaseModel = new T();
            PopulateFromJsonDictionary(docBaseModel, dict);
            return docBaseModel;
        }

        /// <summary>
        /// Fills an existing object in place; dict must not be null because it is queried for every
        /// property. Nested dictionaries inside dict may be changed by the R4 rewrites below.
        /// </summary>
        public static void PopulateFromJsonDictionary(object docBaseModel, IDictionary<string, object> dict)
        {
            // A null target is ignored silently.
            if (docBaseModel == null) return;

            var properties = docBaseModel.GetType().GetRuntimeProperties();
            var propertyNamesUsed = new List<string>();

            var jsonClass = docBaseModel.GetType().GetCustomAttribute<JsonObjectAttribute>();
            var usesCamelCase = jsonClass != null && jsonClass.NamingStrategyType == typeof(CamelCaseNamingStrategy);

            // Read-side FHIR settings are used for the converter and JToken steps; the catch-block
            // fallback deliberately uses default settings instead.
            var cblSerializerSettings = FhirJsonConverter.CreateFhirJsonSerializerSettingsRead();
            Newtonsoft.Json.JsonSerializer jsonSerializer = new CouchbaseJsonSerializer();
            foreach (var property in properties)
            {

                if (!property.CanRead) continue;
                // JsonIgnore properties are never populated, regardless of how the dictionary was
                // written.
                if (property.GetCustomAttribute(typeof(JsonIgnoreAttribute)) != null) continue;

                string propertyName = "";
                object dictValue = null;

                // Indexing Fix
                var jsonPropertyAttr = property.GetCustomAttribute(typeof(JsonPropertyAttribute)) as JsonPropertyAttribute;

                // Same naming rules as the write path but without lowercasing, so a dictionary
                // written with lowercased keys matches only properties whose resolved name is
                // already lowercase.
                if (jsonPropertyAttr != null && jsonPropertyAttr.PropertyName != null)
                    propertyName = jsonPropertyAttr.PropertyName;
                else if (usesCamelCase)
                    propertyName = $"{char.ToLowerInvariant(property.Name[0])}{property.Name.Substring(1)}";
                else
                    propertyName = property.Name;

                // A missing key leaves dictValue null.
                dict.TryGetValue(propertyName, out dictValue);
                propertyNamesUsed.Add(propertyName);

                // Missing keys and stored nulls both leave the property at its current value.
                if (dictValue != null)
                {
                    Type dictValueType = dictValue.GetType();

                    // For int? the underlying type is int; for int or string it is null.
                    Type propertyUnderlyingType = Nullable.GetUnderlyingType(property.PropertyType);
                    // True for Nullable<T> and for any reference type; for example int? and string
                    // give true, while int gives false.
                    bool propertyDefinesNullable = (propertyUnderlyingType != null) || (property.PropertyType.IsValueType == false);
                    JsonConverter converter = null;
                    // A JsonConverter attribute on the property's type, not on the property
                    // itself, is instantiated here for use in the attribute-converter step later.
                    if (property.PropertyType?.CustomAttributes != null)
                    {
                        var attribute = property.PropertyType?.GetCustomAttribute<JsonConverterAttribute>();
                        if (attribute?.ConverterType != null)
                        {
                            // Constructor parameters from the attribute are passed through when
                            // present; otherwise the parameterless constructor is used.
                            if (attribute.ConverterParameters == null)
                            {
                                converter = (JsonConverter)Activator.CreateInstance(attribute.ConverterType);
                            }
                            else
                            {
                                converter = (JsonConverter)Activator.CreateInstance(attribute.ConverterType, attribute.ConverterParameters);
                            }
                        }
                    }

                    #region R4 conversion for known failed objects (DoseEvent,
                    // Update DoseInsulinOrder for insulin dose command changes.
                    // *ONLY* used when reading from database fails.
                    if (IsFhirR4UpgradeRequired || IsFhirR4UpgradeRequiredForFailedDocs)
                    {
                        // R4 Document Read Failures
                        if (docBaseModel is DoseEvent)
                        {
                            // R3: Point to the Patient resource related to the dose event. Must exist.
                            // R4: Who is or was affected by the event.
                            // DSTU3 Patient => R4 Specimen | Person | Location | Device | Substance | Patient | Group  
                            if ((dictValue is Dictionary<string, object>) && (dictValue as Dictionary<string, object>).ContainsKey("patient"))
                            {
                                // Moves the value under "patient" to "subject". Add throws if
                                // "subject" already exists, and because this region is outside the
                                // try below, that exception leaves the method.
                                object patientObj = (dictValue as Dictionary<string, object>)["patient"];
                                (dictValue as Dictionary<string, object>).Add("subject", patientObj);
                                (dictValue as Dictionary<string, object>).Remove("patient");
                            }
                            if ((dictValue is Dictionary<string, object>) && (dictValue as Dictionary<string, object>).ContainsKey("dosage"))
                            {
                                // "dosage" is expected to be a List<object> of per-dose
                                // dictionaries.
                                var doses = (dictValue as Dictionary<string, object>)["dosage"] as List<object>;
                                foreach (var d in doses)
                                {
                                    // Only entries that are dictionaries holding
                                    // "quantityQuantity" are considered.
                                    if ((d is Dictionary<string, object>) && (d as Dictionary<string, object>).ContainsKey("quantityQuantity"))
                                    {
                                        // Only a dictionary-shaped quantity is restructured;
                                        // scalar quantities are left in place.
                                        object quantityQuantity = (d as Dictionary<string, object>)["quantityQuantity"];
                                        if (quantityQuantity is Dictionary<string, object>)
                                        {
                                            // https://hl7.github.io/fhir/STU3/medicationstatement-definitions.html#MedicationStatement.dosage
                                            // https://hl7.org/fhir/R4/medicationdispense-definitions.html#MedicationDispense.dosageInstruction
                                            // Since quantityQuantity for v+ is R3, we need to change it to match the R4 structure
                                            (d as Dictionary<string, object>).Add("doseAndRate", new List<Dictionary<string, object>>() {
                                                new Dictionary<string, object>()
                                                {
                                                    { "doseQuantity", (quantityQuantity as Dictionary<string, object>)
                                                        .Where(kv => kv.Key == "value" || kv.Key == "unit" || kv.Key == "system" || kv.Key == "code")
                                                        .ToDictionary(kv => kv.Key, kv => kv.Value)
                                                    }
                                                }
                                            });
                                            (d as Dictionary<string, object>).Remove("quantityQuantity");
                                            // Stops after the first converted dose, so later
                                            // dosage entries keep their "quantityQuantity". For
                                            // example, {value:2, unit:"U", comparator:"<"} becomes
                                            // doseAndRate [{doseQuantity:{value:2, unit:"U"}}].
                                            break;
                                        }
                                    }
                                }
                            }
                        }   // if(docBaseModel is DoseEvent)

                        // Syncing Products Issue
                        if (docBaseModel is IdmMedication && (dictValue != null) && (dictValue is Dictionary<string, object>))
                        {
                            // Strips "isBrand" from medication dictionaries; absence of the key is
                            // a no-op.
                            if ((dictValue as Dictionary<string, object>).ContainsKey("isBrand"))
                            {
                                (dictValue as Dictionary<string, object>).Remove("isBrand");
                            }
                        }

                        // Strips "model" from any dictionary value of a PhoneDevice.
                        if (docBaseModel is PhoneDevice && (dictValue is Dictionary<string, object>))
                        {
                            if ((dictValue as Dictionary<string, object>).ContainsKey("model"))
                            {
                                (dictValue as Dictionary<string, object>).Remove("model");
                            }
                        }

                        // device issues
                        if ((docBaseModel is PhoneDevice || docBaseModel is HealthPlatformDevice || docBaseModel is GlucoseEventDevice || docBaseModel is InsulinEventDevice) && (dictValue != null) && (dictValue is Dictionary<string, object>))
                        {
                            // Status values are remapped: "available" becomes "active" and
                            // "not-available" becomes "inactive"; any other status is kept.
                            if ((dictValue as Dictionary<string, object>).ContainsKey("status") && (dictValue as Dictionary<string, object>)["status"].Equals("available"))
                            {
                                (dictValue as Dictionary<string, object>)["status"] = "active";
                            }
                            else if ((dictValue as Dictionary<string, object>).ContainsKey("status") && (dictValue as Dictionary<string, object>)["status"].Equals("not-available"))
                            {
                                (dictValue as Dictionary<string, object>)["status"] = "inactive";
                            }
                            // Only a string version is converted, so a version that is already a
                            // list is untouched and rerunning the upgrade on the same data is
                            // harmless for this key.
                            if ((dictValue as Dictionary<string, object>).ContainsKey("version") && (dictValue as Dictionary<string, object>)["version"] is string)
                            {
                                // A version such as "1.2" becomes a one-element list
                                // [{value:"1.2"}].
                                var version = (dictValue as Dictionary<string, object>)["version"];
                                var newVersions = new List<object>()
                                {
                                    new Dictionary<string, object>()
                                    {
                                        { "value", version?.ToString()  }
                                    }
                                };

                                (dictValue as Dictionary<string, object>)["version"] = newVersions;
                            }
                        }

                        // For reports, "created" is renamed to "date" and "isBrand" is removed.
                        if (docBaseModel is PatientDataReport && (dictValue != null) && (dictValue is Dictionary<string, object>))
                        {
                            if ((dictValue as Dictionary<string, object>).ContainsKey("created"))
                            {
                                // Add throws if "date" already exists alongside "created".
                                object created = (dictValue as Dictionary<string, object>)["created"];
                                (dictValue as Dictionary<string, object>).Add("date", created);
                                (dictValue as Dictionary<string, object>).Remove("created");
                            }

                            if ((dictValue as Dictionary<string, object>).ContainsKey("isBrand"))
                            {
                                (dictValue as Dictionary<string, object>).Remove("isBrand");
                            }
                        }

                        // Syncing Products Issue
                        if (docBaseModel is IdmGoal && propertyName == "fhirobject")
                        {
                            // Non-dictionary payloads skip all goal rewrites.
                            if ((dictValue != null) && (dictValue is Dictionary<string, object>))
                            {
                                if ((dictValue as Dictionary<string, object>).ContainsKey("status"))
                                {
                                    // The status is moved to "lifecycleStatus": "in-progress" and
                                    // "sustaining" map to "active", "achieved" maps to
                                    // "completed", and any other value is copied unchanged.
                                    var statusVal = (dictValue as Dictionary<string, object>)["status"];
                                    if ((statusVal?.ToString()) == "in-progress")
                                    {
                                        statusVal = "active";
                                    }
                                    else if ((statusVal?.ToString()) == "sustaining")
                                    {
                                        statusVal = "active";
                                    }
                                    else if ((statusVal?.ToString()) == "achieved")
                                    {
                                        statusVal = "completed";
                                    }
                                    
                                    (dictValue as Dictionary<string, object>).Add("lifecycleStatus", statusVal);
                                    (dictValue as Dictionary<string, object>).Remove("status");
                                }

                                // Removes "isBrand" from the goal payload, as in the medication
                                // block.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("isBrand"))
                                {
                                    (dictValue as Dictionary<string, object>).Remove("isBrand");
                                }

                                // Parsed date-times are reduced to their calendar date in this
                                // pattern, keeping the date as parsed in its own offset.
                                string dateFormat = "yyyy-MM-dd";
                                // An unparsable "startDateTime" is left in place; a parsable one
                                // replaces or creates "startDate" and is then removed.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("startDateTime") && DateTimeOffset.TryParse((dictValue as Dictionary<string, object>)["startDateTime"].ToString(), out DateTimeOffset start))
                                {
                                    if ((dictValue as Dictionary<string, object>).ContainsKey("startDate"))
                                    {
                                        (dictValue as Dictionary<string, object>)["startDate"] = start.ToString(dateFormat);
                                    }
                                    else
                                    {
                                        (dictValue as Dictionary<string, object>).Add("startDate", start.ToString(dateFormat));
                                    }
                                    (dictValue as Dictionary<string, object>).Remove("startDateTime");
                                }

                                // A parsable "targetDateTime" becomes a one-element "target" list
                                // whose "detailString" holds the date; Add throws if "target"
                                // already exists.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("targetDateTime") && DateTimeOffset.TryParse((dictValue as Dictionary<string, object>)["targetDateTime"].ToString(), out DateTimeOffset target))
                                {
                                    (dictValue as Dictionary<string, object>).Add("target", new List<object>(){
                                        new Dictionary<string, object>()
                                        {
                                            { "detailString", target.ToString(dateFormat) }
                                        }
                                    });
                                    (dictValue as Dictionary<string, object>).Remove("targetDateTime");
                                }
                            }
                        }

                        // https://hl7.org/fhir/R3/medicationorder.html#MedicationOrder
                        // https://hl7.org/fhir/R4/medicationorder.html#MedicationOrder  Does not exist
                        // https://hl7.org/fhir/R4/medicationrequest        Not equivalent : https://hl7.org/fhir/R4/medicationrequest.html#MedicationRequest
                        if (docBaseModel is IdmMedicationOrder)
                        {
                            // changes the resourceType of MedicationRequest object which is created in R4
                            if ((dictValue != null) && (dictValue is Dictionary<string, object>))
                            {
                                // Only a "MedicationOrder" resource type is renamed to
                                // "MedicationRequest"; other types are kept.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("resourceType"))
                                {
                                    if ((dictValue as Dictionary<string, object>)["resourceType"].Equals("MedicationOrder"))
                                    {
                                        (dictValue as Dictionary<string, object>)["resourceType"] = "MedicationRequest";
                                    }
                                }
                                // Renames "dateWritten" to "authoredOn"; Add throws if
                                // "authoredOn" already exists.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("dateWritten")) 
                                {
                                    object dateWritten = (dictValue as Dictionary<string, object>)["dateWritten"];
                                    (dictValue as Dictionary<string, object>).Add("authoredOn", dateWritten);
                                    (dictValue as Dictionary<string, object>).Remove("dateWritten");
                                }
                                // "dateEnded" is simply dropped and its value is discarded.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("dateEnded"))
                                {
                                    // not holder: https://hl7.org/fhir/R4/medicationorder-definitions.html#MedicationOrder.dateEnded
                                    (dictValue as Dictionary<string, object>).Remove("dateEnded");
                                }
                                // "dosageInstruction" is expected to be a List<object>.
                                if ((dictValue as Dictionary<string, object>).ContainsKey("dosageInstruction"))
                                {
                                    var doses = (dictValue as Dictionary<string, object>)["dosageInstruction"] as List<object>;
                                    foreach (var d in doses)
                                    {
                                        // Entries without a dictionary-shaped timing are skipped.
                                        if ((d is Dictionary<string, object>) && (d as Dictionary<string, object>).ContainsKey("timing"))
                                        {
                                            // Previously, timing as a list attribute
                                            var timing = (d as Dictionary<string, object>)["timing"] as Dictionary<string, object>;
                                            // Only a dictionary under "repeat" is examined;
                                            // anything else leaves timings null.
                                            var timings = (timing != null && timing.ContainsKey("repeat")) ? timing["repeat"] as Dictionary<string, object> : null;

                                            // "periodUnits" is renamed to "periodUnit" inside the
                                            // repeat dictionary.
                                            if (timings != null && timings.ContainsKey("periodUnits"))
                                            {
                                                var periodUnit = timings["periodUnits"];
                                                timings.Add("periodUnit", periodUnit);
                                                timings.Remove("periodUnits");
                                                // Stops after the first renamed instruction, so
                                                // later dosage instructions keep "periodUnits".
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }   //if(docBaseModel is IdmMedicationOrder)

                        //Standardize on R4: SurveyResponse
                        if ((docBaseModel is SurveyResponse) && (dictValue != null) && (dictValue is Dictionary<string, object>))
                        {
                            // The whole "group" value becomes "identifier" and its "question"
                            // becomes "item", or null if there is none.
                            if ((dictValue as Dictionary<string, object>).ContainsKey("group"))
                            {
                                // identifierObj is the same object as the group dictionary, so
                                // removing "question" below also removes it from the stored
                                // identifier.
                                object identifierObj = (dictValue as Dictionary<string, object>)["group"];
                                object questionObj = null;
                                if (((dictValue as Dictionary<string, object>)["group"] is Dictionary<string, object>) && ((dictValue as Dictionary<string, object>)["group"] as Dictionary<string, object>).ContainsKey("question"))
                                {
                                    questionObj = ((dictValue as Dictionary<string, object>)["group"] as Dictionary<string, object>)["question"];
                                    ((dictValue as Dictionary<string, object>)["group"] as Dictionary<string, object>).Remove("question");
                                }

                                (dictValue as Dictionary<string, object>).Add("identifier", identifierObj);
                                (dictValue as Dictionary<string, object>).Add("item", questionObj);
                                (dictValue as Dictionary<string, object>).Remove("group");
                            }
                        }

                    }
                    #endregion

                    // Each strategy below either sets the property and continues to the next
                    // property, or falls through to the next strategy; any exception is handled
                    // per property.
                    try
                    {
                        // A converter may decline by returning false; for example, the DateTime
                        // converter declines a long value, and the remaining steps are then tried.
                        if (TryGetFirstConverter(out ICouchbaseConverter conv, property.PropertyType, cblSerializerSettings))
                        {
                            bool success = conv.FromCB(docBaseModel, property, dictValue, cblSerializerSettings);
                            if (success)
                                continue;
                        }

                        // Read-only properties are skipped only after converters have had a chance
                        // to set them.
                        if (!property.CanWrite)
                        {
                            DocstoreLogger.Debug("Skipping readonly property: " + property.Name);
                            continue;
                        }

                        // JTokens written by the fallback on the write path are deserialized from
                        // their JSON text into the declared property type.
                        if (dictValue is JToken)
                        {
                            object obj = JsonConvert.DeserializeObject(dictValue.ToString(), property.PropertyType, cblSerializerSettings);
                            property.SetValue(docBaseModel, obj);
                            continue;
                        }

                        // A list-of-string property receiving an object sequence gets a new
                        // List<string> that keeps only string elements; for example ["a", 3, "b"]
                        // yields ["a", "b"].
                        if (property.PropertyType.GetInterfaces() != null && property.PropertyType.GetInterfaces().Contains(typeof(IList<string>)) && dictValueType.GetInterfaces() != null && dictValueType.GetInterfaces().Contains(typeof(IEnumerable<object>)))
                        {
                            var convertList = (dictValue as IEnumerable<object>).OfType<string>().ToList();
                            property.SetValue(docBaseModel, convertList);
                            continue;
                        }

                        // Native values are assigned directly, which requires the stored runtime
                        // type to fit the property. A long stored for an int property throws here,
                        // and the catch block then recovers it through JSON as the int.
                        if (IsNativeCblType(property.PropertyType) == true || (propertyDefinesNullable == true && IsNativeCblType(propertyUnderlyingType) == true))
                        {
                            property.SetValue(docBaseModel, dictValue);
                            continue;
                        }

                        object convertedVal = null;
                        if (converter != null)
                        {
                            // With an attribute converter, the value is serialized and then
                            // deserialized with that same converter into the property type.
                            string jsonValue = JsonConvert.SerializeObject(dictValue, converter);
                            if (jsonValue != null)
                            {
                                convertedVal = JsonConvert.DeserializeObject(jsonValue, property.PropertyType, converter);
                            }
                            else
                            {
                                DocstoreLogger.Debug("Cannot serialize the object");
                                // Falls back to the JToken round trip when serialization gives
                                // null.
                                convertedVal = SlowConvertToJObjectAndBack(dictValue, property.PropertyType, jsonSerializer);
                            }
                        }
                        else
                        {
                            // Without an attribute converter, the value is round-tripped through
                            // JToken with the custom serializer.
                            convertedVal = SlowConvertToJObjectAndBack(dictValue, property.PropertyType, jsonSerializer);
                        }

                        property.SetValue(docBaseModel, convertedVal);


                    }
                    catch (Exception ex)
                    {
                        // Logs at debug level only; recovery is attempted before anything is
                        // reported as an error.
                        DocstoreLogger.Debug("-----Error populating from JsonDictionary!---\n" + ex.ToString());

                        // try simple JSON round trip in case default trip fails
                        try
                        {
                            // The plain JSON round trip uses default settings, so FHIR-specific
                            // settings do not apply in this recovery.
                            var convertedVal = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(dictValue), property.PropertyType);
                            property.SetValue(docBaseModel, convertedVal);
                        }
                        catch(Exception ex2)
                        {
                            string contextMessage = "Attempted to recover from error populating from JsonDictionary by using json.  Failed.";
                            // Both the first failure and a context message are attached to the
                            // second exception before it is logged; the property keeps its
                            // previous value and the loop moves on.
                            ex2.Data.Add("originalException", ex.ToString());
                            ex2.Data.Add("contextMessage", contextMessage);
                            DocstoreLogger.Error(Errors.Database.SerializeDeserializeDataFailed, null, ex2);
                        }

                    }
                }
            } // foreach(var property in properties)
        }

        /// <summary>
        /// The same serializer instance handles both the conversion to JToken and the conversion
        /// back, so one configuration governs both directions. fromValue is non-null on every call
        /// from PopulateFromJsonDictionary.
        /// </summary>
        static object SlowConvertToJObjectAndBack(object fromValue, Type toType, Newtonsoft.Json.JsonSerializer customCbSerializer)
        {
            var objAsJToken = JToken.FromObject(fromValue, customCbSerializer);
            // A null token yields null rather than an exception.
            return objAsJToken?.ToObject(toType, customCbSerializer);
        }
    }
}
