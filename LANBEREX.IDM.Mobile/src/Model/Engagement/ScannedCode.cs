using System;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    /// <summary>
    /// Value read from a scanned code; only absolute links on the expected host count as web
    /// content.
    /// </summary>
    public class ScannedCode
    {
        private const string _bdHostUrl = "scan-content.example";

        public string RawValue { get; set; }

        private Uri Uri { get; set; }

        public bool IsUri
        {
            get
            {
                // A null or relative value returns false before any Uri is built, so Uri keeps its
                // previous value.
                if (RawValue == null || !Uri.IsWellFormedUriString(RawValue, UriKind.Absolute))
                {
                    return false;
                }

                // Sets the Uri that TryParseContentIdFromUrl reads, so IsUri must run before
                // Segments is used.
                Uri = new Uri(RawValue);

                // Web content linked from scanned codes will use this host.
                return Uri.Host.Equals(_bdHostUrl);
            }
        }

        public bool IsReferenceLookUp { get; }

        #region Constructors

        public ScannedCode() { }
        public ScannedCode(string rawValue) => RawValue = rawValue;

        #endregion

        /// <summary>
        /// Try to parse the content ID from a web resource link.
        /// </summary>
        /// <param name="contentId">The content ID, or an empty string if no value can be parsed.</param>
        /// <returns>True if the content ID can be parsed, otherwise false.</returns>
        public bool TryParseContentIdFromUrl(out string contentId)
        {
            // This check also sets Uri; leaving it out would leave Uri null.
            if (!IsUri)
            {
                contentId = string.Empty;
                return false;
            }

            // Content IDs are the last segment in the host URL.
            contentId = Uri.Segments.ToList().Last();

            return true;
        }
    }
}
