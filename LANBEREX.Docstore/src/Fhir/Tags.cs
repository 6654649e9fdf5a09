/*
 * Interfaces for FHIR item collections that add items by id, and for wrappers that hold a
 * replaceable FHIR Resource.
 */
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
	public interface IFhirCollection
	{
		void Add(string itemId);

		System.Collections.Generic.List<IFhirWrapper> GetInnerList();
	}

	public interface IFhirWrapper
	{
		Resource GetWrapped();
		void SetWrapped(Resource r);
	}
}
