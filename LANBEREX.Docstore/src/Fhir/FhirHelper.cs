/*
 * Builds shared FHIR values: a resource id string with a fallback, Period objects from optional
 * timestamps, language codes, and the coding system URIs that the other helper classes pass to
 * CodeableConcept constructors. Each Language property builds a new object on every access, so
 * changing what one caller gets leaves others unaffected.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using System;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirHelper
    {
        /// <summary>
        /// Returns "0" instead of null when the resource is missing or its Id is null or empty, so
        /// the result is never empty.
        /// </summary>
        public static string GetResourceId(Resource resource)
        {
            return resource == null || string.IsNullOrEmpty(resource.Id) ? "0" : resource.Id;
        }

        /// <summary>
        /// One timestamp becomes a zero-length period, with start and end holding the same instant
        /// in two separate FhirDateTime objects.
        /// </summary>
        public static Period TimeStampToPeriod(DateTimeOffset? timeStamp)
        {
            if (!timeStamp.HasValue) { return null; }

            return new Period
            {
                StartElement = new FhirDateTime(timeStamp.Value),
                EndElement = new FhirDateTime(timeStamp.Value),
            };
        }

        /// <summary>
        /// When only one bound is given, that value fills both ends through a single shared
        /// FhirDateTime; for example, a null start and a 10:00 end give 10:00 to 10:00.
        /// </summary>
        public static Period TimeStampToPeriod(this DateTimeOffset? startTime, DateTimeOffset? endTime)
        {
            if (!startTime.HasValue && !endTime.HasValue) { return null; }

            if (!endTime.HasValue || !startTime.HasValue)
            {
                FhirDateTime fdt = new FhirDateTime(startTime.HasValue ? startTime.Value : endTime.Value);
                return new Period
                {
                    StartElement = fdt,
                    EndElement = fdt,
                };
            }

            return new Period
            {
                StartElement = new FhirDateTime(startTime.Value),
                EndElement = new FhirDateTime(endTime.Value),
            };
        }

        public static class Language
        {
            public static class CodeableConcepts
            {
                public static CodeableConcept EnglishUSA => new CodeableConcept(Systems.LanguageSystem, "en-US");
                public static CodeableConcept French => new CodeableConcept(Systems.LanguageSystem, "fr");
            }

            public static class Codes
            {
                /// <summary>
                /// Reads the code of the first coding in a newly built concept, so it always
                /// matches the concept's code.
                /// </summary>
                public static Code EnglishUSA => CodeableConcepts.EnglishUSA.Coding[0].CodeElement;
                public static Code French => CodeableConcepts.French.Coding[0].CodeElement;
            }
        }



        public static class Systems
        {
            public const string Snomed = "http://snomed.info/sct";
            public const string Loinc = "http://loinc.org";
            public const string UnitsOfMeasure = "http://unitsofmeasure.org";
            public const string LanguageSystem = "urn:ietf:bcp:47";
            public const string BD = "http://www.bd.com";
            public const string HL7ParticipationMode = "http://hl7.org/fhir/v3/ParticipationMode";
            public const string HL7CommunicationCategory = "http://hl7.org/fhir/communication-category";
        }
    }
}
