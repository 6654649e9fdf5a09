/*
 * Exception type that adds an Auth error value, InnerType, to the usual exception data.
 */
using System;
namespace LANBEREX.Common.Mobile.Core.Services.Auth.Exceptions
{
    public class AuthenticationException: Exception
    {
        public Auth.Logging.Errors.Auth InnerType { get; set; }
    }
}
