using System;
using System.Net.Http;

namespace LANBEREX.IDM.Mobile.Exceptions
{
    /// <summary>
    /// Thrown by RestService for 400 Bad Request when the caller lets exceptions through.
    /// </summary>
    public class BadRequestException : HttpRequestException
    {
        public BadRequestException(string msg, Exception inner) : base(msg, inner) { }
    }

    /// <summary>
    /// Thrown by RestService for a moved, gone, 500 or 503 answer when the caller lets exceptions through.
    /// </summary>
    public class ServiceUnavailableException : HttpRequestException
    {
        public ServiceUnavailableException(string msg, Exception inner) : base(msg, inner) { }
    }

    /// <summary>
    /// Thrown by RestService for 404 Not Found when the caller lets exceptions through.
    /// </summary>
    public class ResourceNotFoundException : HttpRequestException
    {
        public ResourceNotFoundException(string msg, Exception inner) : base(msg, inner) { }
    }

    /// <summary>
    /// Thrown by RestService for 403 Forbidden when the caller lets exceptions through.
    /// </summary>
    public class ServiceAuthorizationException : HttpRequestException
    {
        public ServiceAuthorizationException(string msg, Exception inner) : base(msg, inner) { }
    }

    /// <summary>
    /// Thrown by RestService for 401 Unauthorized when the caller lets exceptions through.
    /// </summary>
    public class UnauthorizedException : HttpRequestException
    {
        public UnauthorizedException(string msg, Exception inner) : base(msg, inner) { }
    }

    /// <summary>
    /// Thrown by RestService for 406 Not Acceptable when the caller lets exceptions through.
    /// </summary>
    public class NotAcceptableException : HttpRequestException
    {
        public NotAcceptableException(string msg, Exception inner) : base(msg, inner) { }
    }
}
