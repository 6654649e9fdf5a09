/*
 * Health-check payload serialized with camel-case names, with Status and Health written as enum
 * member names rather than numbers; Errors starts as an empty list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore
{
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class HealthStatusResponse
	{
		[JsonConverter(typeof(StringEnumConverter))]
		public StatusRating Status { get; set; }

		[JsonConverter(typeof(StringEnumConverter))]
		public HealthRating Health { get; set; }

		public IList<object> Errors { get; set; } = new List<object>();
	}
}
