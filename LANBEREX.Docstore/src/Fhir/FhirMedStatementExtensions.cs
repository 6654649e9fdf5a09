/*
 * Reads and writes a recommended time on a MedicationStatement as a FHIR extension under one fixed
 * URI. Passing no value removes the extension. Reading it back yields null when the extension is
 * absent.
 */
using Hl7.Fhir.Model;
using System;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirMedStatementExtensions
    {
        private const string URI_RECOMMENDED_TIME = "http://www.med-vendor.example/fhir/ProfilesAdministration#recommendedtime";

        public static void SetRecommendedTime(this MedicationStatement medStatement, DateTimeOffset? recTime)
        {
            if (recTime.HasValue == false || recTime.Value == null)
            {
                medStatement.RemoveExtension(URI_RECOMMENDED_TIME);
            }
            else
            {
                // Sub-second precision is trimmed by TrimNanoseconds before the value is wrapped
                // as a FhirDateTime and set at this URI.
                medStatement.SetExtension(URI_RECOMMENDED_TIME, new FhirDateTime(recTime.Value.TrimNanoseconds()), false);
            }
        }

        public static DateTimeOffset? GetRecommendedTime(this MedicationStatement medStatement)
        {
            FhirDateTime fdt = medStatement.GetExtensionValue<FhirDateTime>(URI_RECOMMENDED_TIME);
            if (fdt == null)
            {
                return null;
            }
            // A stored value without an offset is read with the machine's current local offset.
            // For example, on a UTC+2 machine "2020-01-01T08:00:00" comes back as 08:00 +02:00.
            return fdt.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
        }
    }
}
