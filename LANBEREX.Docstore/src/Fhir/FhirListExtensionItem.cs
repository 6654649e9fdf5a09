/*
 * Pairs a URI string with a FHIR data-type element of type T.
 */
using System;

using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    public class FhirListExtensionItem<T> where T : DataType
    {
        public string Uri { get; set; }
        public T Element { get; set; }
    }
}
