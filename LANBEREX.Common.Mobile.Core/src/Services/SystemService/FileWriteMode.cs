namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
    /// <summary>
    /// REPLACE is the zero value and the default for WriteASCIIAsync.
    /// </summary>
    public enum FileWriteMode
    {
        /// <summary>
        /// Write the data, replacing the old data if exists.
        /// </summary>
        REPLACE,

        /// <summary>
        /// Write the data, appending to the end of the old data if exists.
        /// </summary>
        APPEND
    }
}
