/*
 * Forwards Couchbase Lite log messages to the static Debug, Error and Warn methods of
 * DocstoreLogger, imported through the using static directive. A message passes only if it comes
 * from an allowed domain or has Warning level or any level ordered above it. Each passing message
 * is first scrubbed by SantizeMesssage and then routed by its level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static LANBEREX.Docstore.DocstoreLogger;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// This class forwards messages from the CouchbaseLite Couchbase.Lite.Logging.Logger.Shared.Log instance to our own LANBEREX.Docstore.Logging.DocstoreLogger logging instance 
    /// </summary>
    internal class BdCouchbaseLogger : Couchbase.Lite.Logging.ILogger
    {
        /// <summary>
        /// Domains whose messages are forwarded at any level; messages from other domains get
        /// through only at Warning or above.
        /// </summary>
        List<Couchbase.Lite.Logging.LogDomain> AllowedDomains = new List<Couchbase.Lite.Logging.LogDomain> { Couchbase.Lite.Logging.LogDomain.Network, Couchbase.Lite.Logging.LogDomain.Replicator };

        /// <summary>
        /// Reported to Couchbase Lite as this logger's level; it is fixed at Info.
        /// </summary>
        public Couchbase.Lite.Logging.LogLevel Level => Couchbase.Lite.Logging.LogLevel.Info;

        public void Log(Couchbase.Lite.Logging.LogLevel level, Couchbase.Lite.Logging.LogDomain domain, string message)
        {
            if (AllowedDomains.Contains(domain) || level >= Couchbase.Lite.Logging.LogLevel.Warning)
            {
                message = SantizeMesssage(message);

                // Only Error and Warning keep their severity; Verbose, Info, Debug and None all go
                // to Debug. Warn gets null as its second argument.
                switch (level)
                {
                    case Couchbase.Lite.Logging.LogLevel.Verbose:
                        {
                            Debug(message);

                            break;
                        }
                    case Couchbase.Lite.Logging.LogLevel.Error:
                        {
                            Error(message);

                            break;
                        }
                    case Couchbase.Lite.Logging.LogLevel.Warning:
                        {
                            Warn(message, null);

                            break;
                        }
                    case Couchbase.Lite.Logging.LogLevel.Info:
                        {
                            Debug(message);

                            break;
                        }
                    case Couchbase.Lite.Logging.LogLevel.Debug:
                        {
                            Debug(message);

                            break;
                        }
                    case Couchbase.Lite.Logging.LogLevel.None:
                        {
                            Debug(message);

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each pattern removes everything from its opening tag up to the last closing brace on
        /// that line, because .* is greedy. For example, "{Repl#1} {Pusher#2} done" becomes " done"
        /// after the first replacement.
        /// </summary>
        private string SantizeMesssage(string message)
        {
            // On any exception, the message keeps the replacements that finished before it and is
            // returned unchanged from that point.
            try
            {
                // Remove sensitive host address from Replicator messages
                // https://forums.couchbase.com/t/c-sdk-couchbase-lite-logging-issue-verbose/19616/6
                message = Regex.Replace(message, @"{Repl.*}", "");
                message = Regex.Replace(message, @"{Pusher.*}", "");
                message = Regex.Replace(message, @"{N8litecore.*}", "");
                message = Regex.Replace(message, @"{C4SocketImpl.*}", "");
            }
            catch (Exception)
            {

            }

            return message;
        }
    }
}
