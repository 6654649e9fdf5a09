/*
 * Contract returning a font's data as a Stream, looked up by name.
 */
using System.IO;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	public interface IFontRetrievalService
	{
		Stream GetFontStream(string name);
	}
}
