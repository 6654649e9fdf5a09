using System;
using System.Net.Http;

namespace LANBEREX.Common.Mobile.Core.Services.Factories
{
	/// <summary>
	/// HTTP client implementation.
	/// </summary>
	/// <remarks>Values from ModernHttpClient lib: https://github.com/paulcbetts/modernhttpclient</remarks>
	public enum HttpClientImplementation
	{
		/// <summary>
		/// Auto is the zero value.
		/// </summary>
		Auto,
		Managed
	}

	public interface IHttpClientFactory
	{
		/// <summary>
		/// A null timeout leaves the timeout choice to the implementation.
		/// </summary>
		HttpClient GetHttpClient(TimeSpan? timeout = null);
	}
}
