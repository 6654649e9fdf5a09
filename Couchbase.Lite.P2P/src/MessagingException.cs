using System;

namespace Couchbase.Lite.P2P
{
    /// <summary>
    /// A class thrown in the internal code to signal a connection issue
    /// </summary>
    public sealed class MessagingException : Exception
    {
        #region Properties

        /// <summary>
        /// Gets whether or not the code that threw this exception thinks that you can try
        /// the operation again and expect a different result.
        /// </summary>
        public bool IsRecoverable { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="MessagingException"/> class
        /// </summary>
        /// <param name="message">The message to put in the exception</param>
        /// <param name="innerError">The inner error to wrap in this exception</param>
        /// <param name="isRecoverable">A flag indicating whether the operation that resulted in this exception
        /// is able to be retried successfully</param>
        public MessagingException(string message, Exception innerError, bool isRecoverable) : base(message, innerError)
        {
            // Callers decide whether to retry based on this flag; the framework itself does no
            // back-off or retry.
            IsRecoverable = isRecoverable;
        }

        #endregion
    }
}
