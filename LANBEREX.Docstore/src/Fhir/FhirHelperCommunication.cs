using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Codes for the medium and category of Communication resources.
    /// </summary>
    public static class FhirHelperCommunication
    {
        public static class MediumCodeableConcepts
        {
            /// <summary>
            /// The data was written electronically (ie, typed) either by the reporter themselves or by a medical professional
            /// </summary>
            public static CodeableConcept OnlineWritten => new CodeableConcept(FhirHelper.Systems.HL7ParticipationMode, "ONLINEWRIT");


            /// <summary>
            /// the data is 'remotely' entered.
            /// </summary> 
            /// see: https://terminology.hl7.org/6.0.2/ValueSet-v3-Platform.html
            public static CodeableConcept Remote => new CodeableConcept(FhirHelper.Systems.HL7ParticipationMode, "REMOTE");
        }

        /// <summary>
        /// Categories from the HL7 communication-category system.
        /// </summary>
        public static class CategoryCodeableConcepts
        {
            public static CodeableConcept Notification => new CodeableConcept(FhirHelper.Systems.HL7CommunicationCategory, "notification");
        }
    }
}
