/*
 * Exposes login, start date, status and username values for a FHIR Practitioner as typed
 * properties, keeping each one as an extension on the wrapped resource under its own URI. Dates go
 * through Newtonsoft JSON text and the status through its integer value, so every property reads
 * and writes the resource directly instead of holding its own field.
 */
using System;

using Hl7.Fhir.Model;

using Newtonsoft.Json;

using LANBEREX.Docstore.Fhir;

namespace LANBEREX.Docstore.Models
{
	public class IdmPractitioner : FhirDocument <Practitioner>
	{
		/// <summary>
		/// Stored as integers through the int casts in Status, so Disabled is 0 and Enabled 1;
		/// reordering members changes what stored values mean.
		/// </summary>
		public enum PracitionerStatus : int
		{
			Disabled,
			Enabled
		}

		protected const string UriBase = "http://www.bd.com/fhir/Practitioner";
		/// <summary>
		/// Getters look values up by these exact URIs, so changing one hides values already stored
		/// under the old one.
		/// </summary>
		public const string UriLastLogin = UriBase + "#LastLogin";
		public const string UriStartDate = UriBase + "#StartDate";
		public const string UriStatus = UriBase + "#Status";
		public const string UriUsername = UriBase + "#Username";

		/// <summary>
		/// Excluded from Newtonsoft serialization because the value lives in the resource's
		/// extensions, not in a field of its own.
		/// </summary>
		[JsonIgnoreAttribute]
		public DateTimeOffset? LastLogin
		{
			get
			{
				var extension = FhirResource.GetStringExtension (UriLastLogin);

				if (extension is null)
					return null;

				return JsonConvert.DeserializeObject <DateTimeOffset> (extension);
			}

			set
			{
				// A null value passes null as the extension text instead of serialized JSON.
				if (value.HasValue)
				{
					// Produces quoted JSON date text, which is why the getter reads it back with
					// JsonConvert.
					var extension = JsonConvert.SerializeObject (value.Value);

					FhirResource?.SetStringExtension (UriLastLogin, extension);
				}

				else
					FhirResource?.SetStringExtension (UriLastLogin, null);
			}
		}

		[JsonIgnoreAttribute]
		public DateTimeOffset? StartDate
		{
			get
			{
				var extension = FhirResource.GetStringExtension (UriStartDate);

				if (extension is null)
					return null;

				return JsonConvert.DeserializeObject <DateTimeOffset> (extension);
			}

			set
			{
				if (value.HasValue)
				{
					var extension = JsonConvert.SerializeObject (value.Value);

					FhirResource?.SetStringExtension (UriStartDate, extension);
				}

				else
					FhirResource?.SetStringExtension (UriStartDate, null);
			}
		}

		[JsonIgnoreAttribute]
		public PracitionerStatus? Status
		{
			// Casts the stored integer straight to the enum.
			get => (PracitionerStatus?)FhirResource?.GetIntExtension (UriStatus);
			set => FhirResource?.SetIntExtension (UriStatus, (int?)value);
		}

		[JsonIgnoreAttribute]
		public string Username
		{
			get => FhirResource.GetStringExtension (UriUsername) ?? null;
			set => FhirResource?.SetStringExtension (UriUsername, value ?? null);
		}

		public IdmPractitioner ()
		{
		}

		/// <summary>
		/// Wraps an existing Practitioner through the base constructor.
		/// </summary>
		public IdmPractitioner (Practitioner pat) : base (pat)
		{
		}
	}
}
