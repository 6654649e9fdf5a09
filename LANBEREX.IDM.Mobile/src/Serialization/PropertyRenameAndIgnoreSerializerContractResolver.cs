/*
 * Keeps a per-type set of JSON property names and, each time Json.NET builds a property contract,
 * marks the property as ignored when its name is listed for the type being resolved or one of its
 * base types. Names should be registered before the first serialization, because
 * DefaultContractResolver caches the contracts it builds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.IDM.Mobile.Serialization
{
    /// <summary>
    /// Contract resolver that leaves out the named properties of a type (and of the types that
    /// derive from it) when serializing.
    /// </summary>
    public class PropertyRenameAndIgnoreSerializerContractResolver : DefaultContractResolver
    {
        private readonly Dictionary<Type, HashSet<string>> _ignores = new Dictionary<Type, HashSet<string>>();

        public void IgnoreProperty(Type type, params string[] jsonPropertyNames)
        {
            // Repeated calls for the same type add to its existing set instead of replacing it,
            // and the HashSet drops duplicate names.
            if (!_ignores.TryGetValue(type, out var names))
            {
                _ignores[type] = names = new HashSet<string>();
            }
            names.UnionWith(jsonPropertyNames);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            foreach (var ignore in _ignores)
            {
                // Matches on the final JSON name, so a property renamed with an attribute must be
                // listed under its new name. A listed base type also catches every derived type.
                if (ignore.Key.IsAssignableFrom(member.ReflectedType) && ignore.Value.Contains(property.PropertyName))
                {
                    // Both flags are set, so the property is left out both when writing and when
                    // reading.
                    property.ShouldSerialize = _ => false;
                    property.Ignored = true;
                }
            }
            return property;
        }
    }
}
