/*
 * Wraps a FHIR Device resource describing the app install a user registered on a phone.
 * Environment facts arrive either from an IEnvironment, which is converted to EnvironmentDetails,
 * or directly as details. InitPhoneDevice turns details into a Device whose id joins the app name
 * and device id, and DoUpdateDetails fills the identifiers, version, type and manufacturer.
 * HasEqualDetails rebuilds a Device from new details and compares the two, while UpdateDetails
 * rewrites the fields in place. The platform is kept as a string extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Identifier = Hl7.Fhir.Model.Identifier;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;

namespace LANBEREX.Docstore.Models
{
	public class PhoneDevice : FhirEventDevice
	{
		// Interface Definitions ------------------------------------------------
		public interface IEnvironment
		{
			EnvironmentDetails.EnvironmentPlatform GetPlatform();
			bool IsRunningOnHardware();
			string GetAppName();
			string GetAppVersion();
			string GetDeviceId();
			string GetDeviceCarrier();
			string GetDeviceHwManufacturer();
			string GetDeviceHwModel();
			string GetDeviceHwVersion();
			string GetDeviceOSVersion();
		}

		// Extensions -----------------------------------------------------------
		public const string UriEnvironmentPlatform = "http://www.bd.com/fhir/FhirEventDevice#EnvironmentPlatform";

		// Create the static Id for this device.
		// Note this device is unique by the device itself and the user who registered it.
		public static string CreateCouchId(EnvironmentDetails details, IdmUser user)
		{
			var id = FormatDeviceId(details);
			return CreateCouchId(id, user);
		}

		private static string FormatDeviceId(EnvironmentDetails details)
		{
			// details must not be null, since its members are read directly. AppName Foo with
			// DeviceId 123 gives sw-Foo_hw-123.
			return (string.Format("sw-{0}_hw-{1}", details.AppName, details.DeviceId));
		}

		public PhoneDevice() : base()
		{
		}

		public PhoneDevice(IdmUser user, IEnvironment env) : this(user, ConvertToDetails(env))
		{
		}

		public PhoneDevice(IdmUser user, EnvironmentDetails details) : base(user, InitPhoneDevice(user, details))
		{
			Platform = details?.Platform;
			Identifier = details?.DeviceId;
		}
        public List<string> LocalePreferences { get; set; }

		protected static EnvironmentDetails ConvertToDetails(IEnvironment env)
		{
			if (env == null)
			{
				// A null environment becomes null details.
				return null;
			}

			var details = new EnvironmentDetails();

			details.AppName = env.GetAppName();
			details.AppVersion = env.GetAppVersion();
			details.DeviceId = env.GetDeviceId();
			details.Carrier = env.GetDeviceCarrier();
			details.DeviceManufacturer = env.GetDeviceHwManufacturer();
			details.Model = env.GetDeviceHwModel();
			details.HardwareVersion = env.GetDeviceHwVersion();
			details.OSVersion = env.GetDeviceOSVersion();

			// Only Android and iOS are kept as they are; every other platform is recorded as Test.
			switch (env.GetPlatform())
			{
				case EnvironmentDetails.EnvironmentPlatform.Android:
					details.Platform = EnvironmentDetails.EnvironmentPlatform.Android;
					break;
				case EnvironmentDetails.EnvironmentPlatform.iOS:
					details.Platform = EnvironmentDetails.EnvironmentPlatform.iOS;
					break;
				default:
					details.Platform = EnvironmentDetails.EnvironmentPlatform.Test;
					break;
			}

			return details;
		}

		protected static Device InitPhoneDevice(IdmUser user, EnvironmentDetails details)
		{
			var id = FormatDeviceId(details);
			var device = InitDevice<PhoneDevice>(user, id);
			DoUpdateDetails(device, details);
			return device;
		}

		public bool HasEqualDetails(IdmUser user, EnvironmentDetails details)
		{
			// The comparison device is built by the same path as construction, so the id, version
			// and identifiers on both sides are formatted the same way.
			var otherDevice = InitPhoneDevice(user, details);


			// The id comparison includes the app name and device id. A resource later changed
			// through UpdateDetails with new values for those therefore never compares equal.
			if (FhirResource.Type == null ||
				!FhirResource.Type.EqualByCodeAndSystem(otherDevice.Type) ||
				!string.Equals(FhirResource.Id, otherDevice.Id, StringComparison.Ordinal) ||
				FhirResource.Version == null ||
				!FhirResource.Version.Select(v => v.Value).SequenceEqual(otherDevice.Version.Select(v => v.Value)) ||
				!string.Equals(FhirResource.Type.Text, otherDevice.Type.Text) ||
				!string.Equals(FhirResource.Manufacturer, otherDevice.Manufacturer) ||
				otherDevice.Identifier.Count != FhirResource.Identifier.Count)
			{
				return false;
			}

			foreach (var id in FhirResource.Identifier)
			{
				// Identifiers match on value and on use compared as text; two missing uses both
				// give null and count as equal.
				bool found = otherDevice.Identifier.Any(devid =>
					string.Equals(devid.Value, id.Value) &&
					string.Equals(devid.Use?.ToString(), id.Use?.ToString())
				);
				if (!found)
				{
					return false;
				}
			}

			return true;
		}

		protected static void DoUpdateDetails(Device dev, EnvironmentDetails details)
		{
			// Replaces the whole list with one entry per use: app name as usual, OS version as
			// secondary, and device id as official.
			dev.Identifier = new List<Identifier>()
			{
				new Identifier() { Value = details.AppName, Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Usual },
				new Identifier() { Value = details.OSVersion, Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Secondary },
				new Identifier() { Value = details.DeviceId, Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Official },
			};

			dev.Version = new List<Device.VersionComponent>()
			{
				new Device.VersionComponent()
					{Value = $"sw:{details.AppVersion},hw:{details.HardwareVersion},os:{details.OSVersion}"}
			};

			var bdApp = FhirHelperDevice.Type.BDAppWithName(details.AppName);
			// The type's text is overwritten with the model, so any text the helper set is not
			// kept.
			bdApp.Text = details.Model;
			dev.Type = bdApp;
			dev.ModelNumber = details.Model;
			dev.Manufacturer = "sw:LANBEREX,hw:" + details.DeviceManufacturer;
		}

		public void UpdateDetails(EnvironmentDetails details)
		{
			// FhirResource.Id is left unchanged, so it keeps the app name and device id the device
			// was created with.
			DoUpdateDetails(FhirResource, details);
			Platform = details.Platform;
		}

		// Accessors ------------------------------------------------------------
		[JsonIgnore]
		public EnvironmentDetails.EnvironmentPlatform? Platform
		{
			get
			{
				var result = FhirResource.GetStringExtension(UriEnvironmentPlatform);

				// Missing or unparseable text reads as null, and the setter stores the enum name,
				// such as iOS.
				if (result != null && Enum.TryParse(result, out EnvironmentDetails.EnvironmentPlatform val))
				{
					return val;
				}

				return null;
			}
			set
			{
				FhirResource.SetStringExtension(UriEnvironmentPlatform, value?.ToString());
			}
		}
	}
}
