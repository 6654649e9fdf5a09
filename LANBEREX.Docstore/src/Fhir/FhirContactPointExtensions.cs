using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The fhir contact point extensions.
    /// </summary>
    public static class FhirContactPointExtensions
    {
        /// <summary>
        /// The extract mobile.
        /// </summary>
        /// <param name="cp">
        /// The telecom.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool ExtractMobile(ContactPoint cp)
        {
            // A contact with no Use set is not counted as mobile.
            return cp.Use.Equals(ContactPoint.ContactPointUse.Mobile);
        }

        /// <summary>
        /// High level extraction of mobile phone number from contact point list.
        /// </summary>
        /// <param name="contactPoints">
        /// The contact points.
        /// </param>
        /// <returns>
        /// Mobile phone number.
        /// </returns>
        public static string GetMobilePhoneNumber(this List<ContactPoint> contactPoints)
        {
            var telecomByMobile = contactPoints?.FindAll(ExtractMobile);

            // No mobile number, or more than one, returns null, so an ambiguous number is never
            // picked.
            if (telecomByMobile?.Count != 1)
            {
                return null;
            }

            string mp = telecomByMobile[0].Value; // extract only of one (fist)

            if (!string.IsNullOrEmpty(mp))
            {
                return mp;
            }

            return null;
        }

        /// <summary>
        /// High level extraction email address from contact point list.
        /// </summary>
        /// <param name="contactPoints">
        /// The contact points.
        /// </param>
        /// <returns>
        /// email address
        /// </returns>
        public static string GetEmailAddress(this List<ContactPoint> contactPoints)
        {
            var emailContacts =
                contactPoints?.FindAll(
                    x => x.System.HasValue && x.System.Equals(ContactPoint.ContactPointSystem.Email));

            // A null list makes the comparison false and reaches the indexer through ?., which
            // returns null.
            if (emailContacts?.Count < 1)
            {
                return null;
            }

            // The first email in list order is returned; an empty value gives null.
            string mailAddress = emailContacts?[0].Value; // extract only of one (fist)

            if (!string.IsNullOrEmpty(mailAddress))
            {
                return mailAddress;
            }

            return null;
        }

        public static void SetEmailAddress(this List<ContactPoint> contactPoints, string email)
        {
            var emailContacts = contactPoints?.FindAll(x => x.System.HasValue && x.System.Equals(ContactPoint.ContactPointSystem.Email));

            if (emailContacts == null || emailContacts.Count < 1)
            {
                // A null list throws here, because Add is called on null.
                contactPoints.Add(new ContactPoint
                {
                    Use = ContactPoint.ContactPointUse.Home,
                    System = ContactPoint.ContactPointSystem.Email,
                    Value = email
                });

                return;
            }

            foreach (var emailContact in emailContacts)
            {
                // A Home email is replaced first; otherwise the first email is replaced.
                if (emailContact.Use == ContactPoint.ContactPointUse.Home)
                {
                    emailContact.Value = email;
                    return;
                }
            }

            emailContacts[0].Value = email;
        }
    }
}
