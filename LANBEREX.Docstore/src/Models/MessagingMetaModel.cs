/*
 * Keeps one push-messaging document per user id, holding two lists of device ids. AddDevice and
 * ContainsDevice work only on the GCM list, through the private PlatformDeviceIDs alias.
 */
using LANBEREX.Docstore.Internal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
	public class MessagingMetaModel : DocBaseModel
	{
		public const string IdPrefix = "mmm";

		#region Public Constructors

		public MessagingMetaModel()
		{
			GCMDeviceIDs = new List<string>();
			APNSDeviceIDs = new List<string>();
		}

		public MessagingMetaModel(string userID) : this()
		{
			// Chaining to the parameterless constructor first makes sure both lists exist before
			// the id is set.
			Id = CreateId(userID);
		}

		#endregion // Public Constructor

		#region Public Properties

		/// <summary>
		/// GCM device ids.
		/// </summary>
		[JsonProperty(PropertyName = "gcmDeviceIds")]
		public List<string> GCMDeviceIDs { get; set; }

		/// <summary>
		/// APNS device ids.
		/// </summary>
		[JsonProperty(PropertyName = "apnsDeviceIds")]
		public List<string> APNSDeviceIDs { get; set; }

		#endregion // Public Properties

		#region Private Properties

		/// <summary>
		/// Gets the platform device ids.
		/// </summary>
		[JsonIgnore]
		private List<string> PlatformDeviceIDs => GCMDeviceIDs;

		#endregion

		#region Public Methods

		public static string CreateId(string userID)
		{
			if (userID == null)
			{
				throw new ArgumentNullException(nameof(userID));
			}
			// For example, user id 42 gives mmm..42.
			return (IdPrefix + ".." + userID);
		}

		public bool AddDevice(string deviceID)
		{
			// Duplicates are found by exact, case-sensitive string equality: adding "abc" twice
			// returns true and then false, while "ABC" would still be added.
			if (ContainsDevice(deviceID))
			{
				return false;
			}

			PlatformDeviceIDs.Add(deviceID);
			return true;
		}

		public bool ContainsDevice(string deviceID)
		{
			return PlatformDeviceIDs.Contains(deviceID);
		}

		#endregion //Public Methods

	}
}
