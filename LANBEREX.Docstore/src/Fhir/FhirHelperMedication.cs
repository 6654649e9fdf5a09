/*
 * Supplies three medication status concepts: active, inactive and entered-in-error. Each call
 * builds a new concept in the HL7 medication-status system with its own code and display text.
 */
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirHelperMedication
    {
        public static class MedicationStatus 
        {
            public static CodeableConcept Active()
            {
                return new CodeableConcept("http://hl7.org/fhir/medication-status", "active", "Active");
            }

            public static CodeableConcept Inactive()
            {
                return new CodeableConcept("http://hl7.org/fhir/medication-status", "inactive", "Inactive");
            }

            public static CodeableConcept EnteredInError()
            {
                return new CodeableConcept("http://hl7.org/fhir/medication-status", "entered-in-error", "Entered in Error");
            }
        }
    }
}
