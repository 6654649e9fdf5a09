using Hl7.Fhir.Model;
using System;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Device type codes; most are under the LANBEREX system, BGM uses the GMDN agency system.
    /// </summary>
    public static class FhirHelperDevice
    {
        public static class Type
        {
            /// <summary>
            /// Main Type UI used to differentiate Application and Device data.
            /// </summary>
            /// <param name="AppName"></param>
            /// <returns></returns>
            public static CodeableConcept BDAppWithName(string AppName)
            {
                // The application name is used as both code and display, so it must be stable to
                // match records later.
                return new CodeableConcept(FhirHelper.Systems.BD, AppName, AppName);
            }

            /// <summary>
            /// Third party software data source.
            /// </summary>
            public static CodeableConcept ThirdPartyApp
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.BD, "ThirdParty", "Third Party Software Data Source");
                }
            }

            /// <summary>
            /// Chronos Device
            /// </summary>
            public static CodeableConcept Chronos
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.BD, "Chronos", "Chronos Device");
                }
            }

            /// <summary>
            /// Blood Glucose Meter
            /// </summary>
            public static CodeableConcept BGM
            {
                get
                {
                    //    GMDN:
                    //    30854 
                    //    Blood Glucose Meter

                    return new CodeableConcept("https://www.gmdnagency.org/", "30854", "Blood Glucose Meter");
                }
            }
        }
    }
}
