namespace LANBEREX.Docstore.Fhir
{
	/// <summary>
	/// Marks a wrapper that FhirJsonConverter writes and reads as the plain FHIR JSON of its
	/// resource, embedded in the document.
	/// </summary>
	public interface IFhirEmbeddedWrapper
	{
	}
}
