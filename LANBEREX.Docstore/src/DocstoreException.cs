/*
 * An exception type whose constructors pass a message and an optional inner exception to the base
 * Exception; one constructor also takes extra dictionary data.
 */
using LANBEREX.Docstore.Internal;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections;

namespace LANBEREX.Docstore {
    public class DocstoreException : Exception {
        public DocstoreException() { }
        public DocstoreException(string message) : base(message) { }
        public DocstoreException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Chains to the two-argument constructor first, so the message and inner exception are set
        /// before the extra data is handled.
        /// </summary>
        public DocstoreException(string message, Exception innerException, IDictionary extraData) : this(message, innerException) {
            Data.Add(extraData);
        }
    }
}
