/*
 * Exception that carries the document a write tried to store, the competing revisions found for
 * it, and that document's runtime type. ToString serializes the whole exception to JSON and falls
 * back to a bracketed summary of the three fields if serialization throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Docstore
{
	public class DocstoreConflictException<T> : DocstoreException
	{
		public T ConflictSource { get; set; }
		public List<T> ConflictingRevisions { get; set; }
		public Type ObjectType { get; set; }

		public DocstoreConflictException(T value, List<T> conflicts, Exception innerException, string message) :
			base(message, innerException)
		{
			ConflictSource = value;
			ConflictingRevisions = conflicts;
			// Reading value.GetType() requires a non-null value, so a null source throws here.
			ObjectType = value.GetType();
		}

		public override string ToString()
		{
			try
			{
				return JsonConvert.SerializeObject(this);
			}
			catch (Exception)
			{
				return $"[{nameof(DocstoreConflictException<T>)}: {nameof(ConflictSource)}={ConflictSource}, {nameof(ConflictingRevisions)}={ConflictingRevisions}, {nameof(ObjectType)}={ObjectType}]";
			}
		}
	}
}
