using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    /// <summary>
    /// Resolver that lets the activity converter serialize concrete subtypes without recursion.
    /// </summary>
    public class ActivityClassConverter : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            // Concrete activity types report no converter; without this the attribute converter
            // would call itself until the stack overflows.
            if (typeof(ActivityEvent).IsAssignableFrom(objectType) && !objectType.IsAbstract) 
                return null; // pretend the converter is not specified (thus avoiding a stack overflow)
            return base.ResolveContractConverter(objectType);
        }
    }
}
