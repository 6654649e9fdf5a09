/*
 * Plain option classes filled from JSON by Newtonsoft.Json. JsonProperty binds each property to a
 * short JSON key, so the serialized names differ from the C# names. None of the classes holds
 * logic. FitnessTrackerOptions nests a collection of Category objects, and each Category has a
 * name and a collection of type strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Auth
{
	public class ResourceBundleOptions
	{
		/// <summary>
		/// Renaming a JSON key here changes which incoming field fills the property; a key that is
		/// absent from the JSON leaves the property null.
		/// </summary>
		[JsonProperty(PropertyName = "overrideBndl")]
		public string OverrideResourceBundleId { get; set; }

		[JsonProperty(PropertyName = "rsrcBndlAss")]
		public string ResourceBundleAssembly { get; set; }
	}

	public class StyleOptions
	{
		[JsonProperty(PropertyName = "clsPath")]
		public string ClassPath { get; set; }
	}

	public class AppsFlyerOptions
	{
		[JsonProperty(PropertyName = "appId")]
		public string ApplicationID { get; set; }

		[JsonProperty(PropertyName = "xUSappId")]
		public string xUSApplicationID { get; set; }

		[JsonProperty(PropertyName = "devId")]
		public string DeveloperID { get; set; }
	}

	public class CdnOptions
	{
		[JsonProperty(PropertyName = "cdnUrl")]
		public string CdnUrl { get; set; }

		[JsonProperty(PropertyName = "brerToken")]
		public string BearerToken { get; set; }
	}

	public class RaygunOptions
	{
		[JsonProperty(PropertyName = "idIOS")]
		public string AppIdIOS { get; set; }

		[JsonProperty(PropertyName = "idDroid")]
		public string AppIdAndroid { get; set; }
	}

	public class HealthKitOptions
	{
		/// <summary>
		/// These are known HealthKit type strings, but SupportedDataTypes is a free string list, so
		/// nothing here checks its entries against them.
		/// </summary>
		public const string DataTypeSteps = "steps";
		public const string DataTypeBg = "bg";
		public const string DataTypeSleep = "sleep";

		[JsonProperty(PropertyName = "types")]
		public List<string> SupportedDataTypes { get; set; }
	}

	public class Category
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "type")]
		public ICollection<string> Type { get; set; }
	}

	public class FitnessTrackerOptions
	{
		[JsonProperty(PropertyName = "category")]
		public ICollection<Category> Category { get; set; }
	}
}
