
namespace LANBEREX.IDM.Mobile.Model.Client
{
    /// <summary>
    /// Client-side settings handed to the service manager.
    /// </summary>
    public class ServiceManagerConfig
    {
        #region Properties

        /// <summary>
        /// Gets or sets the client version.
        /// </summary>
        /// <value>
        /// The client version.
        /// </value>
        public string ClientVersion { get; set; }

        #endregion


    }
}
