/*
 * Turns a ResourceReference into a document-store id by taking the last non-empty segment of its
 * "/"-separated reference, then loads that document from the given store.
 */
using Hl7.Fhir.Model;
using System;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirResourceReferenceExtensions
    {
        public static string GetCouchbaseId(this ResourceReference resref)
        {
            // Example: "Observation/abc.def" gives "abc.def" and "abc" gives "abc". A null
            // Reference makes Split throw.
            string[] split = resref.Reference.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Split never returns null; a reference made only of slashes gives an empty array and
            // therefore null.
            if (split == null || split.Length == 0) return null;
            return split[split.Length - 1];
        }

        /// <summary>
        /// Load the current DocBaseModel-derived document.  Standard datastream...
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resref"></param>
        /// <param name="repo"></param>
        /// <returns></returns>
        public static T LoadResource<T>(this ResourceReference resref, IDocumentStore repo) where T : DocBaseModel, new()
        {
            string id = resref.GetCouchbaseId();
            // No store call is made when the reference has no id segment.
            if (id != null)
            {
                return repo.Get<T>(id);
            }
            return null;
        }
    }
}
