namespace LANBEREX.Common.Mobile.Core
{
    /// <summary>
    ///     Logging facility that log sinks can be registered with.
    /// </summary>
    public interface ILogging
    {
        /// <summary>
        /// Registers a further destination; entries go to every sink that has been added.
        /// </summary>
        void AddSink(ILogSink sink);
    }
}
