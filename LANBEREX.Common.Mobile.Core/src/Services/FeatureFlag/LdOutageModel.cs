namespace LANBEREX.Common.Mobile.Core.Services.FeatureFlag
{
    /// <summary>
    /// Payload for LdClientInitializeStatusChanged.
    /// </summary>
    public class LdOutageModel
    {
        /// <summary>
        /// True when the client holds at least one flag value.
        /// </summary>
        public bool IsLdHasCachedVariation { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether ldclient is initialized.
        /// </summary>
        /// <value><c>true</c> if Ld Client Initialized; otherwise, <c>false</c>.</value>
        public bool IsLdClientInitialized { get; set; }
    }
}
