using Hl7.Fhir.Model;


namespace LANBEREX.Docstore.Fhir
{
    public static class FhirCodeableConceptExtensions
    {
        /// <summary>
        /// This method does 2 way Coding codeable type comparison. It first checks if all FHIR "Coding" codes and
        /// systems in the c1 match with their respective codes and systems in c2. Then, it reverses the comparison and
        /// checks if all codes and systems in c2 matches their counterparts in c1. We need this 2 way comparison to
        /// determine if a complete match is performed as the implicit conversion from A to B is not transitive... The
        /// outcome of the comparison is determined by the operation endpoint (A or B).
        /// </summary>
        /// <param name="c1">
        /// The C1.
        /// </param>
        /// <param name="c2">
        /// The C2.
        /// </param>
        /// <returns>
        /// true if both are equal otherwise false.
        /// </returns>
        public static bool EqualByCodeAndSystem(this CodeableConcept c1, CodeableConcept c2)
        {
            // A null c1 throws on c1.Coding; a null c2 returns false.
            if (c2 == null)
            {
                return false;
            }

            // Both directions are checked, so every coding in either concept must have a match in
            // the other. Duplicates do not count, so {A, A} equals {A}.
            foreach (var coding1 in c1.Coding)
            {
                bool wasItFound = false;
                foreach (var coding2 in c2.Coding)
                {
                    if(coding1.Code == coding2.Code)
                    {
                        if(coding1.System?.TrimEnd('/') == coding2.System?.TrimEnd('/'))
                            wasItFound = true;
                    }
                }

                if (wasItFound == false)
                    return false;
            }

            foreach (var coding2 in c2.Coding)
            {
                bool wasItFound = false;
                foreach (var coding1 in c1.Coding)
                {
                    if (coding1.Code == coding2.Code)
                    {
                        if (coding1.System?.TrimEnd('/') == coding2.System?.TrimEnd('/'))
                            wasItFound = true;
                    }
                }

                if (wasItFound == false)
                    return false;
            }

            return true;
        }
    }
}
