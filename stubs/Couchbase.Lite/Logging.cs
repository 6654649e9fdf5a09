// Stand-in for Couchbase Lite's custom logging interface (namespace Couchbase.Lite.Logging): a logger
// set on Database.Log.Custom receives the store's and the replicator's messages at or above its Level.
// Not Couchbase's code.
namespace Couchbase.Lite.Logging
{
    /// <summary>
    /// Message levels, lowest first.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Verbose,
        Info,
        Warning,
        Error,
        None
    }

    /// <summary>
    /// The parts of the store that write messages.
    /// </summary>
    public enum LogDomain
    {
        Database,
        Query,
        Replicator,
        Network
    }

    /// <summary>
    /// A logger the application hands to Database.Log.Custom.
    /// </summary>
    public interface ILogger
    {
        LogLevel Level { get; }

        void Log(LogLevel level, LogDomain domain, string message);
    }

    /// <summary>
    /// The logging settings shared by all databases.
    /// </summary>
    public sealed class Log
    {
        public ILogger Custom { get; set; }

        internal void Write(LogLevel level, LogDomain domain, string message)
        {
            var logger = Custom;
            if (logger != null && level >= logger.Level)
            {
                logger.Log(level, domain, message);
            }
        }
    }
}
