/*
 * Describes the outcome of an authentication attempt with a cancel flag, nullable authentication
 * and email-verification flags, and flags for a terms page and an auth-rule failure. The static
 * properties act as presets, and each returns a new instance, so a caller can change one without
 * touching any other. Equality and hashing look only at the three core flags, so results that
 * differ only in the extra fields compare equal.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class AuthServiceResult
    {
        public bool IsCancelled { get; set; }
        /// <summary>
        /// Three-valued: Cancelled leaves it null, AuthFailed sets it false and the success presets
        /// set it true.
        /// </summary>
        public bool? IsAuthenticated { get; set; }
        public bool? IsEmailVerified { get; set; }
        public bool ShowToCPage { get; set; }
        public bool IsAuthRuleFailure { get; set; }
        public string ErrorDescription { get; set; }

        public static AuthServiceResult Cancelled
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = true,
                    IsAuthenticated = null,
                    IsEmailVerified = null
                };
            }
        }

        public static AuthServiceResult FullSuccess
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = false,
                    IsAuthenticated = true,
                    IsEmailVerified = true
                };
            }
        }

        public static AuthServiceResult AuthFailed
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = false,
                    IsAuthenticated = false,
                    IsEmailVerified = null
                };
            }
        }

        public static AuthServiceResult AuthSuccess
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = false,
                    IsAuthenticated = true,
                    IsEmailVerified = null
                };
            }
        }

        public static AuthServiceResult EmailFailed
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = false,
                    IsAuthenticated = true,
                    IsEmailVerified = false
                };
            }
        }

        /// <summary>
        /// Only ShowToCPage is set and the rest keep their defaults, so IsCancelled is false and
        /// both nullable flags are null.
        /// </summary>
        public static AuthServiceResult TriggerToCPage
        {
            get
            {
                return new AuthServiceResult
                {
                    ShowToCPage = true
                };
            }
        }

        /// <summary>
        /// It has the same three core flags as AuthSuccess, so Equals treats the two as equal even
        /// though IsAuthRuleFailure differs.
        /// </summary>
        public static AuthServiceResult AuthUPSConnectionFailed
        {
            get
            {
                return new AuthServiceResult
                {
                    IsCancelled = false,
                    IsAuthenticated = true,
                    IsEmailVerified = null,
                    IsAuthRuleFailure = true,
                    ErrorDescription = null
                };
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            // The as-cast yields null for a null argument or any object that is not an
            // AuthServiceResult, so both cases return false here.
            if (obj as AuthServiceResult == null)
            {
                return false;
            }

            var o = (AuthServiceResult)obj;
            return IsCancelled == o.IsCancelled
                && IsEmailVerified == o.IsEmailVerified
                && IsAuthenticated == o.IsAuthenticated;
        }

        /// <summary>
        /// Mixes in the same three fields that Equals compares, so equal results get equal hashes;
        /// EqualityComparer also handles null nullable values.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -810850833;

            hashCode = hashCode * -1521134295 + IsCancelled.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(IsAuthenticated);
            hashCode = hashCode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(IsEmailVerified);
            return hashCode;
        }
    }
}
