/*
 * Wraps a FHIR Medication resource as a stored document, keeping its custom fields (label color,
 * safe temperature range, status, name translations and insulin type) as extensions on the
 * resource rather than as serialized properties. Name reads the code text and falls back to the
 * narrative with its div tags stripped. Status is a coded extension whose absence counts as
 * active. Document ids come from CreateId, built from a locale and a unique id.
 */
using Hl7.Fhir.Model;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{

    [Newtonsoft.Json.JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class IdmMedication : FhirDocument<Medication>
    {

        public const string UriBase = "http://www.bd.com/fhir/Medication";
        private const string URI_LABELCOLOR = "http://www.bd.com/fhir/Medication#LabelColor";

        public const string UriTempCelsiusMin = "http://www.bd.com/fhir/Medication#TempCelsiusSafeMin";
        public const string UriTempCelsiusMax = "http://www.bd.com/fhir/Medication#TempCelsiusSafeMax";
        public const string UriStatus = "http://www.bd.com/fhir/Medication#Status";
        public const string UriTranslations = "http://www.bd.com/fhir/Medication#Translations";
        public const string UriInsulinType = "http://www.bd.com/fhir/Medication#InsulinType";
        /// <summary>
        /// Prefix used by CreateId, followed there by two dots and the locale.
        /// </summary>
        public const string IdPrefix = "med";
        public enum IdmInsulinType
        {
            Bolus = 0,
            Basal = 1,
            Premix = 2
        }


        public IdmMedication()
            : base()
        { }


        public IdmMedication(Medication medication)
            : base(medication)
        { }


        /// <summary>
        /// Builds an English-language Medication carrying the given id; the id must be non-null,
        /// since ToString is called on it.
        /// </summary>
        public IdmMedication(object medicationId)
            : this(InitMedication(medicationId))
        { }


        private static Medication InitMedication(object medicationId)
        {
            Medication medication = new Medication()
            {
                Id = medicationId.ToString(),
                LanguageElement = Fhir.FhirHelper.Language.Codes.EnglishUSA
            };
            return medication;
        }


        /// <summary>
        /// IdSeparator comes from the base class. Example: locale en-US and unique id 42 give
        /// "med..en-US", then the separator, then "42".
        /// </summary>
        public static string CreateId(string uniqueId, string locale)
        {
            return IdPrefix + ".." + locale + IdSeparator + uniqueId;
        }


        //Name will be drug name or medication name the customer as for such as "Acitrom". Required.
        [Newtonsoft.Json.JsonIgnore()]
        public string Name
        {
            get
            {
                string name = null;
                // Code must be non-null; when its text is null or empty, the narrative Text and
                // its Div must exist or this throws.
                if (
                        FhirResource.Code.Text != null &&
                        FhirResource.Code.Text.Length > 0
                   )
                    name = FhirResource.Code.Text;
                else
                    name = FhirResource.Text.Div.Replace("<div>", "").Replace("</div>", "");

                return name;
            }
        }


        public string GetDisplayName(string language)
        {
            string medName = null;
            // Lookup is case-insensitive, so "en-us" finds an "en-US" entry; null when there are
            // no translations or no match.
            NameTranslations?.TryGetValue(language, out medName);

            return medName;
        }


        public void ValidateTranslations()
        {
            // The value is discarded; the call only forces the extension to be deserialized, so
            // any failure there surfaces from this method.
            var translations = this.NameTranslations;
        }


        [Newtonsoft.Json.JsonIgnore()]
        public Dictionary<string, string> NameTranslations
        {
            get
            {
                // Each read builds a new dictionary, so edits to the returned map are kept only
                // when it is assigned back through the setter.
                var trans = FhirResource.GetJsonExtension<Dictionary<string, string>>(UriTranslations);

                // Null when no extension is stored; a stored empty map still yields an empty,
                // case-insensitive dictionary.
                if (trans == null)
                    return null;

                if (!trans.Any())
                    return new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

                return new Dictionary<string, string>(trans, StringComparer.InvariantCultureIgnoreCase);
            }
            set
            {
                FhirResource.SetJsonExtension(UriTranslations, value);
            }
        }


        public string GetLabelColor(string defaultColor = "#212121")
        {
            var color = FhirResource.GetStringExtension(URI_LABELCOLOR);

            // A missing or empty stored color falls back to defaultColor.
            if (string.IsNullOrEmpty(color))
                color = defaultColor;

            return color;
        }


        //Temperature - Min value in Celcius.
        [Newtonsoft.Json.JsonIgnore()]
        public decimal? SafeDoseTempMin
        {
            get { return FhirResource.GetDecimalExtension(UriTempCelsiusMin); }
            set { FhirResource.SetDecimalExtension(UriTempCelsiusMin, value); }
        }


        //Temperature - Max value in Celcius.
        [Newtonsoft.Json.JsonIgnore()]
        public decimal? SafeDoseTempMax
        {
            get { return FhirResource.GetDecimalExtension(UriTempCelsiusMax); }
            set { FhirResource.SetDecimalExtension(UriTempCelsiusMax, value); }
        }


        public bool IsActive()
        {
            // A status value that is not a CodeableConcept casts to null and therefore also counts
            // as active.
            var status = FhirResource.GetExtension(UriStatus)?.Value as CodeableConcept;
            if (status == null) return true;
            // Compared by code and system only; inactive and entered-in-error both return false.
            if (status.EqualByCodeAndSystem(FhirHelperMedication.MedicationStatus.Active())) return true;
            return false;
        }


        public void SetStatusActive(bool active)
        {
            if (active)
                FhirResource.SetExtension(UriStatus, FhirHelperMedication.MedicationStatus.Active());
            else
                FhirResource.SetExtension(UriStatus, FhirHelperMedication.MedicationStatus.Inactive());
        }


        public void SetStatusEnteredInError()
        {
            FhirResource.SetExtension(UriStatus, FhirHelperMedication.MedicationStatus.EnteredInError());
        }


        public IdmInsulinType? InsulinType
        {
            // With a null FhirResource, the getter returns null and the setter does nothing.
            get { return FhirResource?.GetEnumExtension<IdmInsulinType>(UriInsulinType); }
            set { FhirResource?.SetEnumExtension<IdmInsulinType>(UriInsulinType, value); }
        }

    }
}
