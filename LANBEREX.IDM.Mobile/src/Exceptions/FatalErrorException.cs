/*
 * Exception type with empty, message and message-plus-inner constructors, forwarding message and
 * cause to System.Exception.
 */
using System;

namespace LANBEREX.IDM.Mobile.Exceptions
{
    public class FatalErrorException : Exception
    {
        public FatalErrorException() { }

        public FatalErrorException(string msg) : base(msg) { }

        public FatalErrorException(string msg, Exception inner) : base(msg, inner) { }
    }
}
