using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using System;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirResourceExtensions
    {
        /// <summary>
        /// Return the Resource typename, for example, "Observation".  Couchbase storage doesn't support this a meta property, so the DocStore code will insert
        /// the resource type into the saved Couchbase doc.
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static string GetFhirType(this Resource resource)
        {
            // This is the CLR class name, which matches the FHIR type name for the model classes,
            // for example "Observation".
            return resource.GetType().Name;
        }

        /// <summary>
        /// Refreshes LastUpdated on every call. A resource with no Meta starts at versionId, or
        /// "1". Otherwise an explicit versionId wins over upVersion.
        /// </summary>
        public static void Touch(this Resource resource, bool upVersion, string versionId = null)
        {
            if (resource.Meta == null)  // Resource.meta is required
            {
                resource.Meta = new Meta();
                if (versionId == null)
                {
                    resource.Meta.VersionId = "1";
                }
                else
                {
                    resource.Meta.VersionId = versionId;
                }
                resource.Meta.LastUpdated = DateTimeOffset.Now.TrimNanoseconds();
            }
            else
            {
                resource.Meta.LastUpdated = DateTimeOffset.Now.TrimNanoseconds();
                if (versionId != null)
                {
                    resource.Meta.VersionId = versionId;
                }
                else if (upVersion == true)
                {
                    int version = 0;
                    // A non-numeric VersionId cannot be incremented, so the method throws; for
                    // example "3" becomes "4".
                    if (int.TryParse(resource.Meta.VersionId, out version) == false)
                    {
                        throw new Exception("Failure to update version string for: " + resource.Meta.VersionId);
                    }
                    version++;
                    resource.Meta.VersionId = version.ToString();
                }
            }
        }


        /// <summary>
        /// Returns a ResourceReference to this resource, using the standard "Observation/x31xwasw.rwlkenrw.wanrli23" pattern the this->Id value,
        /// which was probably already converted to a Couchbase compatable Id (via CouchbaseSerializer.ValidateId)
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static ResourceReference GetResourceReference(this Resource res, string displayId = null)
        {
            // Builds the reference from the resource's type and Id, for example "Observation/abc",
            // and shows the Id unless displayId is given.
            var identity = res.ResourceIdentity();
            string refString = $"{identity.ResourceType}/{identity.Id}";
            return new ResourceReference()
            {
                Reference = refString,
                Display = displayId ?? identity.Id
            };
        }
    }
}
