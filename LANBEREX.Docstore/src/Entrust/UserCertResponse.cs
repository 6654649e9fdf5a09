/*
 * Stored document that records a user's certificate enrollment together with the private key bytes
 * for the CSR. The three-argument constructor builds the id from the user id and stamps the
 * creator and creation time. When the enrollment has a body, it reduces that PEM text to the
 * encoded part alone by removing newlines and the BEGIN/END CERTIFICATE lines.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Entrust
{
    /// <summary>
    /// Represents a document used to store information about the user that has just been enrolled for a certificate.
    /// </summary>
    public class UserCertResponse : DocBaseModel
    {
        #region Properties

        [JsonProperty("enrollment")]
        public EntrustEnrollment Enrollment { get; set; }

        [JsonProperty("privateKey")]
        public byte[] CsrPrivateKey { get; set; }
        #endregion

        private const string IdPrefix = "cert";
        private const string ServiceName = "UserProfileService";

        public static string CreateId(string userId)
        {
            // Example: user id "u42" gives "cert..u42".
            return "cert.." + userId;
        }
        public UserCertResponse()
        {

        }

        public UserCertResponse(string userId, EntrustEnrollment enrollment, byte[] csrPrivateKey)
        {
            Id = CreateId(userId);
            Creator = ServiceName;
            // Local machine time, with its current offset.
            CreatedOn = DateTimeOffset.Now;
            Enrollment = enrollment;
            // The enrollment argument must not be null because it is dereferenced here; a null
            // Body is kept as it is.
            if (enrollment.Body != null)
            {
                SetEnrollment(enrollment);
            }
            CsrPrivateKey = csrPrivateKey;
        }

        /// <summary>
        /// Enrollment already refers to the argument object, so this rewrites the caller's
        /// enrollment too. Example: "-----BEGIN CERTIFICATE-----\nMIIB\n-----END
        /// CERTIFICATE-----\n" becomes "MIIB".
        /// </summary>
        private void SetEnrollment(EntrustEnrollment enrollment)
        {
            Enrollment.Body = enrollment.Body
                .Replace("\n", string.Empty)
                .Replace("-----BEGIN CERTIFICATE-----", string.Empty)
                .Replace("-----END CERTIFICATE-----", string.Empty);
        }
    }
}
