using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Couchbase.Lite.Internal.Logging;
using JetBrains.Annotations;
using LiteCore.Interop;

namespace Couchbase.Lite.P2P
{
    /// <summary>
    /// A class representing a public/private pair to be used for peer-to-peer authentication
    /// </summary>
    public class Certificate
    {
        #region Constants

        private const string Tag = nameof(Certificate);
        internal const uint NotBeforeCertClockDriftOffset = 60U;     // Seconds allowed for clock drift for NotBefore

        #endregion

        #region Public Fields

        /// <summary>
        /// The RFC 5280 attribute representing the common name
        /// </summary>
        [NotNull]
        public static readonly string CommonNameAttribute = "CN";

        /// <summary>
        /// The RFC 5280 attribute representing the pseudonym
        /// </summary>
        [NotNull]
        public static readonly string PseudonymAttribute = "pseudonym";

        /// <summary>
        /// The RFC 5280 attribute representing the given name (first name)
        /// </summary>
        [NotNull]
        public static readonly string GivenNameAttribute = "GN";

        /// <summary>
        /// The RFC 5280 attribute representing the surname (last name)
        /// </summary>
        [NotNull]
        public static readonly string SurnameAttribute = "SN";

        /// <summary>
        /// The RFC 5280 attribute representing the organization
        /// </summary>
        [NotNull]
        public static readonly string OrganizationAttribute = "O";

        /// <summary>
        /// The RFC 5280 attribute representing the organizational unit
        /// </summary>
        [NotNull]
        public static readonly string OrganizationUnitAttribute = "OU";

        /// <summary>
        /// The RFC 5280 attribute representing the postal address
        /// </summary>
        [NotNull]
        public static readonly string PostalAddressAttribute = "postalAddress";

        /// <summary>
        /// The RFC 5280 attribute representing the locality (city) name
        /// </summary>
        [NotNull]
        public static readonly string LocalityAttribute = "locality";

        /// <summary>
        /// The RFC 5280 attribute representing the postal code
        /// </summary>
        [NotNull]
        public static readonly string PostalCodeAttribute = "postalCode";

        /// <summary>
        /// The RFC 5280 attribute representing the state or province
        /// </summary>
        [NotNull]
        public static readonly string StateOrProvinceAttribute = "ST";

        /// <summary>
        /// The RFC 5280 attribute representing the country
        /// </summary>
        [NotNull]
        public static readonly string CountryAttribute = "C";

        /// <summary>
        /// The RFC 5280 attribute representing the email address
        /// </summary>
        [NotNull]
        public static readonly string EmailAddressAttribute = "rfc822Name";

        /// <summary>
        /// The RFC 5280 attribute representing the hostname
        /// </summary>
        [NotNull]
        public static readonly string HostnameAttribute = "dNSName";

        /// <summary>
        /// The RFC 5280 attribute representing the URL
        /// </summary>
        [NotNull]
        public static readonly string URLAttribute = "uniformResourceIdentifier";

        /// <summary>
        /// The RFC 5280 attribute representing the IP address
        /// </summary>
        [NotNull]
        public static readonly string IPAddressAttribute = "iPAddress";

        /// <summary>
        /// The RFC 5280 attribute representing the registered ID
        /// </summary>
        [NotNull]
        public static readonly string RegisteredIDAttribute = "registeredID";

        #endregion

        #region Internal Methods

        internal static unsafe X509Certificate2Collection GetCertChain(C4Cert* c4Cert)
        {
            // The chain data copied here is never used afterwards.
            var bytes = Native.c4cert_copyChainData(c4Cert);
            var certs = new X509Certificate2Collection();
            // Walks the native chain starting from the leaf and adds each certificate in chain
            // order.
            do {
                var data = Native.c4cert_copyData(c4Cert, false);
                var cert = new X509Certificate2(data);
                if (cert != null) {
                    certs.Add(cert);
                }

                c4Cert = Native.c4cert_nextInChain(c4Cert);
            } while (c4Cert != null);

            return certs;
        }

        internal static unsafe C4Cert* GetC4CertChain(X509Certificate2Collection certs)
        {
            // The certificates' data are joined one after another and parsed as one chain, keeping
            // the order of the collection.
            var combined = new byte[0];
            for (int i = 0; i < certs.Count; ++i) {
                var data = certs[i].RawData;
                C4Error ignore;
                // Parse errors for each certificate are ignored; only the parse of the combined
                // data is checked.
                var c4 = Native.c4cert_fromData(data, &ignore);
                var copy = Native.c4cert_copyData(c4, true);
                Native.c4cert_release(c4);
                combined = combined.Concat(copy).ToArray();
            }

            C4Error err;
            var retVal = Native.c4cert_fromData(combined, &err);
            // A failed parse is only logged; the caller gets whatever pointer was returned.
            if (err.code != 0) {
                var exc = CouchbaseException.Create(err);
                WriteLog.To.Listener.W(Tag, exc.Message ?? "");
            }

            return retVal;
        }

        #endregion
    }
}
