/*
 * Pairs attachment content with its MIME type; the generic base fixes only the payload type, and
 * each concrete class picks either a Stream or a byte sequence.
 */
using System.Collections.Generic;
using System.IO;

namespace LANBEREX.Docstore
{
	public class DocstoreAttachmentStream : DocstoreAttachment<Stream>
	{
		public DocstoreAttachmentStream() : base() { }
	}

	public class DocstoreAttachmentBytes : DocstoreAttachment<IEnumerable<byte>>
	{
		public DocstoreAttachmentBytes() : base() { }
	}

	public abstract class DocstoreAttachment<T>
	{
		public T Data { get; set; }

		public string MimeType { get; set; }

		protected DocstoreAttachment() { }
	}
}
