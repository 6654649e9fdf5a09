/*
 * Subtype of HttpRequestException with the three usual constructors, so any handler catching
 * HttpRequestException also catches this exception.
 */
using System;
using System.Net.Http;

namespace LANBEREX.Common.Mobile.Core.Exceptions
{
	public class NetworkUnavailableException : HttpRequestException
	{
		public NetworkUnavailableException()
		{
		}

		public NetworkUnavailableException(string msg) : base(msg)
		{
		}

		public NetworkUnavailableException(string msg, Exception innerException) : base(msg, innerException)
		{
		}
	}
}
