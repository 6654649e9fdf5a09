using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Extension helpers for Fhir DomainResource (Observation, DocumentReference, Device, ...) Extension objects
    /// </summary>
    public static class FhirDomainResourceExtensions
    {
        /// <summary>
        /// Uri for the manually recorded Extension
        /// </summary>
        public const string URI_MANULLY_RECORDED = "http://www.bd.com/fhir/ProfilesAdministration#manuallyrecorded";

        #region Application Extensions
        /// <summary>
        /// Extension to get whether this record was manually recorded by a user, or automatically from a device.
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static bool GetWasManuallyRecorded(this DomainResource resource)
        {
            // A missing extension and one present but holding no value both read as false, so
            // callers cannot tell "not recorded" from "explicitly automatic".
            var value = resource.GetExtensionValue<FhirBoolean>(URI_MANULLY_RECORDED);
            if (value == null || !value.Value.HasValue)
            {
                return false;
            }

            return value.Value.Value;
        }

        /// <summary>
        /// Set a boolean Extension for whether this Record was set Manually.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="manual"></param>
        public static void SetWasManuallyRecorded(this DomainResource resource, bool manual)
        {
            // Replaces any existing manually-recorded extension rather than adding a second one
            // with the same URL.
            resource.SetExtension(URI_MANULLY_RECORDED, new FhirBoolean(manual));

        }
        #endregion

        #region DocType Extensions
        /// <summary>
        /// Extension to get an IDM DocType
        /// </summary>
        /// <returns></returns>
        public static string GetIdmDocType(this DomainResource resource)
        {
            // Read-only; this URL has no matching setter in this class. Returns null when the
            // extension is absent.
            var value = resource.GetExtensionValue<FhirString>("http://www.bd.com/fhir#IdmDocType");
            return value?.Value;
        }
        #endregion

        #region generic
        /// <summary>
        /// Get an Integer extension value from a resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static int? GetIntExtension(this DomainResource res, string url)
        {
            // Null when the extension is absent or its Integer holds no value; callers must handle
            // both as "not set".
            return res.GetExtensionValue<Integer>(url)?.Value;
        }

        /// <summary>
        /// Set extension to nullable Integer.Int32 value.  Value 'null' will remove Extension from the resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetIntExtension(this DomainResource res, string url, int? value)
        {
            // Null means "clear", so setting null is the only way these setters delete an
            // extension.
            if (!value.HasValue)
            {
                res.RemoveExtension(url);
                return;
            }
            var check = new Integer(value.Value);
            res.SetExtension(url, check);
        }

        /// <summary>
        /// Get a boolean extension value from a resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static bool? GetBoolExtension(this DomainResource res, string url)
        {
            // Returns null for absent, unlike GetWasManuallyRecorded which collapses that case to
            // false.
            return res.GetExtensionValue<FhirBoolean>(url)?.Value;
        }

        /// <summary>
        /// Set extension to nullable boolean value.  Value 'null' will remove Extension from the resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetBoolExtension(this DomainResource res, string url, bool? value)
        {
            if (!value.HasValue)
            {
                res.RemoveExtension(url);
                return;
            }
            var check = new FhirBoolean(value.Value);
            res.SetExtension(url, check);
        }

        /// <summary>
        /// Get a decimal extension value from a resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static decimal? GetDecimalExtension(this DomainResource res, string url)
        {
            // Stored as FhirDecimal, so the decimal's scale travels with it; 1.50 and 1.5 may not
            // read back identically as text.
            return res.GetExtensionValue<FhirDecimal>(url)?.Value;
        }

        /// <summary>
        /// Set an extension decimal value.  Will remove the extension if the set value is null.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetDecimalExtension(this DomainResource res, string url, decimal? value)
        {
            if (!value.HasValue)
            {
                res.RemoveExtension(url);
                return;
            }
            var check = new FhirDecimal(value.Value);
            res.SetExtension(url, check);
        }

        /// <summary>
        /// Get a string Extension value from a resource.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static string GetStringExtension(this DomainResource res, string url)
        {
            var extensionValue = res.GetExtensionValue<FhirString>(url);
            // ToString on the FhirString rather than .Value; an absent extension still yields
            // null.
            return extensionValue?.ToString();
        }

        /// <summary>
        /// Set a FhirString Extension to a string object.  Will remove the set value if the pass in value is null.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetStringExtension(this DomainResource res, string url, string value)
        {
            if (value == null)
            {
                res.RemoveExtension(url);
                return;
            }
            var check = new FhirString(value);
            res.SetExtension(url, check);
        }

        /// <summary>
        /// Get an enum value from a string Extension of a resource.  Returns null if missing or not parseable.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static T? GetEnumExtension<T>(this DomainResource res, string url)
            where T : struct, IConvertible
        {
            string value = res.GetStringExtension(url);
            // Enum.TryParse accepts numeric text too, so a stored "3" parses even if 3 is not a
            // defined member; parsing is case-sensitive.
            if (value != null && Enum.TryParse<T>(value, out T typedValue))
            {
                return typedValue;
            }

            return null;
        }

        /// <summary>
        /// Set a FhirString Extension to the name of an enum value.  Will remove the set value if the pass in value is null.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetEnumExtension<T>(this DomainResource res, string url, T? value) 
            where T : struct, IConvertible
        {
            // Stores the member name, e.g. Fasting, not its number; renaming an enum member breaks
            // reading older records.
            res.SetStringExtension(url, value?.ToString());
        }

        /// <summary>
        /// Sets the value of an extension to the serialized json version of a complicated object.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="url"></param>
        /// <param name="value"></param>
        public static void SetJsonExtension(this DomainResource res, string url, object value)
        {
            if (value == null)
            {
                res.RemoveExtension(url);
                return;
            }

            // The object is kept as a JSON string inside a FhirString, so it is opaque to FHIR
            // validation and search.
            var check = new FhirString(JsonConvert.SerializeObject(value));
            res.SetExtension(url, check);
        }

        /// <summary>
        /// Gets the value of an extension by converting the serialized json into an object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="url"></param>
        public static T GetJsonExtension<T>(this DomainResource res, string url)
        {
            var extensionValue = res.GetExtensionValue<FhirString>(url);
            // Absent extension gives default(T), which is null for reference types and zero-like
            // for structs; malformed JSON throws from Json.NET.
            return extensionValue == null ? default(T) : JsonConvert.DeserializeObject<T>(extensionValue.ToString());
        }

        /// <summary>
        /// Returns the date stored in the extension.  Will return null if the extension is missing.
        /// </summary>
        public static DateTimeOffset? GetDateTimeOffsetExtension(this DomainResource res, string url)
        {
            var extensionValue = res.GetExtensionValue<FhirDateTime>(url);
            // Null only when the extension is absent.
            return extensionValue?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
        }


        /// <summary>
        /// Sets the value of an extension to a FhirDateTime.  Will remove the extension if the set value is null.
        /// </summary>
        public static void SetDateTimeOffsetExtension(this DomainResource res, string url, DateTimeOffset? value)
        {
            if (value == null)
            {
                res.RemoveExtension(url);
                return;
            }

            // FhirDateTime keeps the offset of the value passed in, so readers get back the same
            // offset, not a normalized UTC time.
            var check = new FhirDateTime(value.Value);
            res.SetExtension(url, check);
        }
        #endregion

        #region Extension help for List<Element> elements.


        /// <summary>
        /// This sets the extension element.  That is, the 'List' is stored as an Extension object, of type parentUrl.
        /// Each Element inside the list is stored as an extension value into the 'parent', with it's own UniqueID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="parentUrl"></param>
        /// <param name="value"></param>
        public static void SetElementListExtension<T>(this DomainResource res, string parentUrl, List<FhirListExtensionItem<T>> value) where T : DataType
        {
            // remove any existing list.
            res.RemoveExtension(parentUrl);
            // if removing, exit
            if (value == null)
            {
                // The old list has already been removed, so null clears it entirely.
                return;
            }

            // The list is one parent extension whose child extensions are the items, keyed by each
            // item's Uri.
            var ext = new Extension();
            ext.Url = parentUrl;
            // add each item to this extension.
            foreach (var listItem in value)
            {
                // Item order is kept; duplicate Uris are added as separate children here.
                ext.AddExtension(listItem.Uri, listItem.Element);
            }

            // Added directly rather than via SetExtension, since the old parent was removed above.
            res.Extension.Add(ext);
        }

        /// <summary>
        /// This RETRIEVES the extension element.  That is, the 'List' is stored as an Extension object, of type parentUrl.
        /// Each Element inside the list is stored as an extension value into the 'parent', with it's own UniqueID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="parentUrl"></param>
        public static List<T> GetListExtension<T>(this DomainResource res, string parentUrl) where T : DataType
        {
            var exists = res.GetExtension(parentUrl);

            // Null means no parent extension, which is different from an empty list returned when
            // the parent has no children.
            var children = exists?.Extension?.ToArray();
            if (children == null) { return null; }

            var ret = new List<T>();
            foreach (var child in children)
            {
                // Looks items up by Url, so with duplicate child Urls each returns the first
                // match's value, not its own; a child of another type yields null in the list.
                var element = exists.GetExtensionValue<T>(child.Url);
                ret.Add(element);
            }
            return ret;
        }

        /// <summary>
        /// This removes the sub-element extension from the list Extension.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="parentUrl"></param>
        /// <param name="child"></param>
        public static void RemoveFromListExtension<T>(this DomainResource res, string parentUrl, FhirListExtensionItem<T> child) where T : DataType
        {
            // A null child passes a null Uri down.
            res.RemoveFromListExtension<T>(parentUrl, child?.Uri);
        }

        /// <summary>
        /// This removes the sub-element extension from the list Extension.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="parentUrl"></param>
        /// <param name="childUrl"></param>
        public static void RemoveFromListExtension<T>(this DomainResource res, string parentUrl, string childUrl) where T : Element
        {
            var exists = res.GetExtension(parentUrl);
            if (exists == null)
            {
                // Nothing to remove when the list was never created.
                return;
            }

            exists.RemoveExtension(childUrl);
        }

        /// <summary>
        /// This Adds an extension element.  That is, the 'List' is stored as an Extension object, of type parentUrl.
        /// Each Element inside the list is stored as an extension value into the 'parent', with it's own UniqueID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res"></param>
        /// <param name="parentUrl"></param>
        /// <param name="value"></param>
        public static void AddToListExtension<T>(this DomainResource res, string parentUrl, FhirListExtensionItem<T> value) where T : DataType
        {
            var exists = res.GetExtension(parentUrl);

            // if this is new (ie doesn't exist), just set it
            if (exists == null)
            {
                // Creates the parent with this single item.
                SetElementListExtension(res, parentUrl, new List<FhirListExtensionItem<T>> { value });
                return;
            }

            // otherwise just add the value to the child, and set the child.
            exists.AddExtension(value.Uri, value.Element);
        }

        /// <summary>
        /// Convenience function to set an Extension List of ResourceReferences
        /// </summary>
        public static void SetReferenceListExtension(this DomainResource res, string url, List<ResourceReference> refs)
        {
            List<FhirListExtensionItem<ResourceReference>> trg = null;
            if (refs != null)
            {
                trg = new List<FhirListExtensionItem<ResourceReference>>();
                foreach (var r in refs)
                {
                    // Each reference's own Url is used as the item key; a reference without a Url
                    // will fail here.
                    trg.Add(new FhirListExtensionItem<ResourceReference> { Uri = r.Url.ToString(), Element = r });
                }
            }

            // A null refs list clears the extension.
            res.SetElementListExtension(url, trg);
        }
        #endregion

        #region Contained Resource Wrappers

        /// <summary>
        /// Conveneince function to add a reference to a DomainResource ('contained') object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="domainRes"></param>
        /// <param name="containedRes"></param>
        public static void AddContainedResource<T>(this DomainResource domainRes, T containedRes) where T : Resource
        {
            // Creates the Contained list lazily before the first add.
            if (domainRes.Contained == null)
            {
                domainRes.Contained = new List<Resource>();
            }
            domainRes.Contained.Add(containedRes);
        }
        #endregion
    }
}
