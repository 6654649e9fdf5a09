using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// <para>
    /// DynamicDictionary implementing IDictionary with native JSON serializing and deserializing latently / on demand. Useful for transfering complex structures from dynamic languages and platforms in a manner where the the service specification owner does not care about the complex structure. 
    /// To the service it is all just JSON. On the client side serialization and deserialization is controlled by the client.
    /// </para>
    /// <para>
    /// Because serialization and deserialization is being performed latently, the client still sees the actual live copy of each complex type.
    /// </para>
    /// <para>
    /// Important note: after Put() you may need to re-Get() an object if you changed something on it. 
    /// For example:
    ///
    ///  var myObject = dict.Get&lt;MyObject>;
    ///  myObject.Color = "blue";
    ///  myObject.Weight = 4.0;
    ///  dict.Put&lt;MyObject>("my", myObject);
    ///  var myObject2 = dict.Get&lt;MyObject>; // Is not going to be the same instance as myObject
    ///  myObject2.Color == myObject.Color // We've changed this
    ///  myObject2.Weight == myObject.Weight // But that is true
    /// 
    /// This may or may not be confusing for you, but it is part of how the DynamicDictionary works. It stores 
    /// either the Object OR the JSON formatted copy of it. You don't have to worry about it unless you have 
    ///  reason to use the object after you Put() it - at which point you can simply call Put() to "refresh" it.
    /// </para>
    /// </summary>
    [JsonConverter(typeof(DynaDictionaryConverter))]
    public class DynaDictionary : IDictionary
    {
        /// <summary>
        /// This returns no converter for DynaDictionary types, so the legacy writer can serialize
        /// the inner instance without calling back into its own converter.
        /// </summary>
        public class DynaDictionaryLegacyContractResolver : DefaultContractResolver
        {
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                if (typeof (DynaDictionary).IsAssignableFrom(objectType))
                {
                    return null;
                }
                return base.ResolveContractConverter(objectType);
            }
        }

        public class DynaDictionaryConverter : JsonConverter
        {
            private readonly bool _isLegacy;

            public DynaDictionaryConverter()
            {
                _isLegacy = false;
            }

            public DynaDictionaryConverter(bool isLegacyMode)
            {
                _isLegacy = isLegacyMode;
            }

            /// <summary>
            /// Only legacy mode writes. The default converter tells Json.NET it cannot write, so
            /// the default contract is used instead.
            /// </summary>
            public override bool CanWrite => _isLegacy;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (!_isLegacy)
                {
                    throw new NotSupportedException();
                }
                if (!(value is DynaDictionary))
                {
                    throw new ArgumentException("value is not DynaDictionary", nameof(value));
                }
                var dictionary = (DynaDictionary)value;
                JObject wrapper = new JObject();
                // This serializes the dictionary through a fresh default serializer, which is the
                // usual dictionary contract, rather than the writer's settings.
                var dictObj = JToken.FromObject(dictionary);
                wrapper.Add("dict", dictObj);
                wrapper.WriteTo(writer);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                var dict = new DynaDictionary();
                // wrapped in legacy format {"dict" : {"key" : "serialized"}}
                var wrapper = JObject.Load(reader);
                var jprops = wrapper.Properties().ToList();
                // A property named "dict" in any letter case marks the legacy wrapper. Every other
                // property is then ignored.
                var legacyProp = jprops.FirstOrDefault(jprop => string.Equals(jprop.Name, "dict", StringComparison.OrdinalIgnoreCase));
                if (legacyProp != null)
                {
                    Dictionary<string,string> dictionary = legacyProp.Value.ToObject<Dictionary<string, string>>();
                    foreach (var pair in dictionary)
                    {
                        // Add throws on duplicate keys. Values are kept as their serialized
                        // strings until Get deserializes them.
                        dict._dictionary.Add(pair.Key, pair.Value);
                    }
                }
                // not legacy - {"key" : serialized}
                else
                {
                    foreach (var jprop in jprops)
                    {
                        var propname = jprop?.Name;
                        if (propname != null)
                        {
                            // Each non-legacy value must be convertible to a string. Nested
                            // objects or arrays make ToObject<string> throw.
                            var serializedValue = jprop.Value.ToObject<string>();
                            dict._dictionary.Add(propname, serializedValue);
                        }
                    }
                }
                return dict;
            }

            public override bool CanRead => true;

            public override bool CanConvert(Type objectType)
            {
                return typeof(DynaDictionary).IsAssignableFrom(objectType);
            }
        }

        private class LegacyDynaDictionaryConverter : DynaDictionaryConverter
        {
            public LegacyDynaDictionaryConverter() : base(true)
            {
            }
        }

        [JsonIgnore]
        private Dictionary<string,string> _dictionary = new Dictionary<string, string>();

        /// <summary>
        /// This and the surrounding members wrap the inner Dictionary&lt;string,string&gt;. Values
        /// are JSON strings, not the original objects.
        /// </summary>
        public bool IsFixedSize => ((IDictionary)_dictionary).IsFixedSize;
        public bool IsReadOnly => ((IDictionary)_dictionary).IsReadOnly;
        public ICollection Keys => _dictionary.Keys;
        public ICollection Values => _dictionary.Values;
        public int Count => _dictionary.Count;
        public bool IsSynchronized => ((ICollection)_dictionary).IsSynchronized;
        public object SyncRoot => ((ICollection)_dictionary).SyncRoot;

	    public object this[object key]
	    {
		    get
		    {
	            // The indexer reads and writes raw strings. A non-string value assigned here
	            // throws, unlike Add or Put, which serialize the value first.
	            return ((IDictionary)_dictionary)[key];
            }
		    set
		    {
	            ((IDictionary)_dictionary)[key] = value;
            }
	    }

	    public T Get<T>(string key) 
		{
		    T value;
            if (_dictionary.ContainsKey(key))
            {
                var val = _dictionary[key];
                try
                {
                    // Any deserialization failure, such as a type mismatch, returns default(T)
                    // just like a missing key, so callers cannot tell the two apart.
                    value = JsonConvert.DeserializeObject<T>(val);
                }
                catch (Exception ) // ignored
                {
                    value = default(T);
                }
            }
            else
            {
                return default(T);
            }


            return value;
        }

        public void Put<T>(string key, T value)
	    {
		   // Overwrites any existing key. Null is stored as the string "null".
		   _dictionary[key] = JsonConvert.SerializeObject(value);
	    }

        /// <summary>
        /// Merges the other dictionary values into this one.
        /// <para>
        /// Currently overlapping values are overwritten.
        /// </para>
        /// <para>Has no effect if other is null or if it is the same instance as this one</para>
        /// </summary>
        /// <param name="other"></param>
        public void Merge(DynaDictionary other)
        {
            // The same instance, or two instances sharing one inner dictionary, is a no-op. A null
            // other also exits at the following check.
            if (other == this || other?._dictionary == _dictionary)
            {
                return;
            }
            if (other?._dictionary == null)
            {
                return;
            }
            foreach (var key in other._dictionary.Keys)
            {
                // Raw serialized strings are copied across, and on a key clash the incoming value
                // wins.
                _dictionary[key] = other._dictionary[key];
            }
        }

        public void Add(object key, object value)
	    {
		    // Add serializes the value as Put does, but throws if the key already exists.
		    var val = JsonConvert.SerializeObject(value);
		    ((IDictionary)_dictionary).Add(key, val);
	    }

        public void Clear()
		{
		    _dictionary.Clear();
		}

		public bool Contains(object key)
		{
		    return ((IDictionary)_dictionary).Contains(key);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
		    return ((IDictionary)_dictionary).GetEnumerator();
        }

        public void Remove(object key)
		{
		    ((IDictionary)_dictionary).Remove(key);
		}

		public void CopyTo(Array array, int index)
	    {
	        (_dictionary as ICollection).CopyTo(array,index);
	    }

	    IEnumerator IEnumerable.GetEnumerator()
	    {
	        return ((IDictionary)_dictionary).GetEnumerator();
	    }

		public string SerializeWithLegacyConverter()
		{
			var settings = new JsonSerializerSettings()
			{
				ContractResolver = new DynaDictionaryLegacyContractResolver(),
				Converters = new [] { new DynaDictionaryConverter(true) }
			};
			// The resolver and the legacy converter are set together. The result is wrapped as
			// {"dict": {...}}, which ReadJson detects.
			return JsonConvert.SerializeObject(this, settings);
		}
    }
}
