/*
 * Exception type offering empty, message-only and message-plus-inner-exception constructors, each
 * passing its arguments to the base Exception.
 */
using System;

namespace LANBEREX.IDM.Mobile.Exceptions
{
    public class AssertFailureException : Exception
    {
        public AssertFailureException() { }

        public AssertFailureException(string msg) : base(msg) { }

        public AssertFailureException(string msg, Exception inner) : base(msg, inner) { }
    }
}
