/*
 * Presents a FHIR Patient resource as an application user record, with typed properties that read
 * and write the Patient itself. Standard fields such as birth date, gender, names, telecom and
 * general practitioners are mapped directly. Custom values like status, dates, versions, tags,
 * user type and email verification are stored as extensions whose URIs are the constants below.
 * Only IdFromAuthority, TimeZone and IsPushEnabled are plain JSON members; every other property is
 * JsonIgnore and persists through the wrapped resource. Name reads and writes share one priority
 * list of name uses, and static helpers add or strip the "phi-" id prefix.
 */
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Introspection;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LANBEREX.Docstore.Models
{
    public class IdmUser : FhirDocument<Patient>
    {
        /// <summary>
        /// All extension URIs are built from this base plus a fragment, so each stored value is
        /// identified by the full string. Changing any of them leaves values already written under
        /// the old URI unreadable.
        /// </summary>
        public const string UriBase = "http://www.bd.com/fhir/Patient";
        public const string UriStatus = UriBase + "#UserStatus";
        public const string UriStartDate = UriBase + "#StartDate";
        public const string UriStartVersion = UriBase + "#StartVersion";
        public const string UriEndDate = UriBase + "#EndDate";
        public const string UriUserLookup = UriBase + "#UserLookupId";
        public const string UriPassword = UriBase + "#Password";
        public const string UriAppVersion = UriBase + "#AppVersion";
        public const string UriTags = UriBase + "#Tags";
        public const string UriNickName = UriBase + "#NickName";
        public const string UriOnboardingStartedOn = UriBase + "#OnboardingStartedOn";
        public const string UriOnboardingCompletedOn = UriBase + "#OnboardingCompletedOn";
        public const string UriUserType = UriBase + "#UserType";
        public const string UriAuthType = UriBase + "#AuthType";
        public const string UriEmailVerification = UriBase + "#EmailVerfication";

        public enum IdmGender
        {
            Male, Female, Other, Unknown
        }
        public enum IdmUserType
        {
            Default, Debug, PatientCotrolled
        }
        public enum IdmAuthType
        {
            None, Authenticated
        }

        public enum UserStatus
        {
            Disabled, Enabled
        }

        public enum EmailVerificationStatus
        {
            None, Waiting, Verified
        }

        public IdmUser()
        {

        }
        /// <summary>
        /// Builds a new Patient with the given id and the US English language code, then runs the
        /// Patient constructor below.
        /// </summary>
        public IdmUser(object resourceId) : this(InitPatient(resourceId))
        {
        }

        public const string PhiIdPrefix = "phi-";
        public IdmUser(Patient pat) : base(pat)
        {
            // The subject id is the patient's resource id at construction time. The stored user
            // type is kept, and Default is written into the extension when none is stored.
            SubjectId = pat.Id;
            this.UserType = this.UserType;
        }
        /// <summary>
        /// Here, id can be phi-value or value.
        /// </summary>
        public static string GetPhiId(string userid)
        {
            // Adds the prefix only when it is missing, so calling this twice gives the same
            // result: "42" and "phi-42" both become "phi-42".
            if (IsPhiId(userid))
                return userid;
            else
                return PhiIdPrefix + userid;
        }
        /// <summary>
        /// In this case, userid can be PHIid or the userid value form FHIR resource
        /// </summary>
        public static string GetNonPhiId(string userid)
        {
            // An id without the prefix is returned unchanged, so "phi-42" and "42" both give "42".
            if (!IsPhiId(userid))
                return userid;
            else
                return userid.Replace(PhiIdPrefix, "");
        }
        public static bool IsPhiId(string userid)
        {
            // The ordinal comparison is case-sensitive, so "PHI-42" is not treated as prefixed. A
            // null userid throws NullReferenceException.
            return userid.StartsWith(PhiIdPrefix, StringComparison.Ordinal);
        }

        private static Patient InitPatient(object resourceId)
        {
            // resourceId is turned into a string with ToString, so a null argument throws before
            // any Patient is created.
            Patient pat = new Patient
            {
                Id = resourceId.ToString(),
                LanguageElement = FhirHelper.Language.Codes.EnglishUSA
            };
            return pat;
        }

        /// <summary>
        /// csv id from the SSO
        /// </summary>
        [JsonProperty(PropertyName = "idFromAuthority")]
        public string IdFromAuthority { get; set; }

        [JsonProperty(PropertyName = "timeZone")]
        public SmartTimeZoneInfo TimeZone { get; set; }

        [JsonIgnore]
        public DateTimeOffset? BirthDate
        {
            get
            {
                // Returns null when there is no resource, no birth date, or a stored value that
                // DateTimeOffset cannot parse. A date without an offset is read as UTC.
                var element = FhirResource?.BirthDateElement;
                if (element == null)
                    return null;
                DateTimeOffset date;
                if (DateTimeOffset.TryParse(element.Value, null, DateTimeStyles.AssumeUniversal, out date))
                    return date;
                return null;
            }
            set
            {
                // Only the calendar date in the value's own offset is stored, so any time of day
                // and offset are lost on a round trip.
                if (value != null)
                    FhirResource.BirthDateElement = new Date(value.Value.ToString("yyyy-MM-dd"));
                else
                    FhirResource.BirthDateElement = null;
            }
        }
        [JsonIgnore]
        public IdmGender? Gender
        {
            get
            {
                var fgender = FhirResource.Gender;
                if (!fgender.HasValue) return null;
                // Every FHIR gender besides Male, Female and Unknown, including Other, is read as
                // IdmGender.Other.
                switch (fgender.Value)
                {
                    case AdministrativeGender.Male:
                        return IdmGender.Male;
                    case AdministrativeGender.Female:
                        return IdmGender.Female;
                    case AdministrativeGender.Unknown:
                        return IdmGender.Unknown;
                    default:
                        return IdmGender.Other;
                }
            }
            set
            {
                // A null value clears the gender on the resource. Any enum value outside Male,
                // Female and Unknown is written as Other.
                if (value == null)
                    FhirResource.Gender = null;
                else
                    switch (value.Value)
                    {
                        case IdmGender.Male:
                            FhirResource.Gender = AdministrativeGender.Male;
                            break;
                        case IdmGender.Female:
                            FhirResource.Gender = AdministrativeGender.Female;
                            break;
                        case IdmGender.Unknown:
                            FhirResource.Gender = AdministrativeGender.Unknown;
                            break;
                        default:
                            FhirResource.Gender = AdministrativeGender.Other;
                            break;
                    }
            }
        }

        [JsonIgnore]
        public DateTimeOffset? StartDate
        {
            get
            {
                // The extension holds the date as a JSON string, which is what the setter writes
                // with SerializeObject, and it is read back with the same serializer.
                var dtStr = FhirResource.GetStringExtension(UriStartDate);
                if (dtStr == null) return null;
                return JsonConvert.DeserializeObject<DateTimeOffset>(dtStr);
            }
            set
            {
                // When the resource is null, the null-conditional call writes nothing at all.
                if (value != null && value.HasValue)
                {
                    var dtStr = JsonConvert.SerializeObject(value.Value);
                    FhirResource?.SetStringExtension(UriStartDate, dtStr);
                }
                else
                {
                    FhirResource?.SetStringExtension(UriStartDate, null);
                }
            }
        }

        [JsonIgnore]
        public DateTimeOffset? EndDate
        {
            get
            {
                // Uses the same JSON-string format as StartDate, under its own URI.
                var dtStr = FhirResource.GetStringExtension(UriEndDate);
                if (dtStr == null) return null;
                return JsonConvert.DeserializeObject<DateTimeOffset>(dtStr);
            }
            set
            {
                if (value != null && value.HasValue)
                {
                    var dtStr = JsonConvert.SerializeObject(value.Value);
                    FhirResource?.SetStringExtension(UriEndDate, dtStr);
                }
                else
                {
                    FhirResource?.SetStringExtension(UriEndDate, null);
                }
            }
        }

        [JsonIgnore]
        public string StartVersion
        {
            get
            {
                return FhirResource.GetStringExtension(UriStartVersion);
            }
            set
            {
                FhirResource?.SetStringExtension(UriStartVersion, value);
            }
        }

        [JsonIgnore]
        public UserStatus? Status
        {
            get
            {
                // The stored integer is cast to the enum as it is, with none of the Enum.IsDefined
                // checking that UserType does, and a missing extension gives null.
                return (UserStatus?)FhirResource?.GetIntExtension(UriStatus);
            }
            set
            {
                // The enum is stored by its number, so Disabled is 0 and Enabled is 1. Reordering
                // the enum would change what stored records mean.
                FhirResource?.SetIntExtension(UriStatus, (int?)value);
            }
        }

        [JsonProperty(PropertyName = "isPushEnabled")]
        public bool? IsPushEnabled { get; set; }

        // FormalHumanName.Given are the server/database given else informal is the first in the list.
        protected readonly List<HumanName.NameUse?> InformalNameUsePriority = new List<HumanName.NameUse?>
        {
            HumanName.NameUse.Anonymous,
            HumanName.NameUse.Nickname,
            HumanName.NameUse.Usual,
            HumanName.NameUse.Official,
            // If an informal is not found, then take whatever first
            null
        };

        [JsonIgnore]
        public HumanName InformalHumanName
        {
            get
            {
                // With two or more names the result is a new HumanName that is not in Name. Its
                // given and family parts may come from two different entries, and its Use is not
                // set.
                if (FhirResource != null && FhirResource.Name != null)
                    if (FhirResource.Name.Count == 0)
                        return null;
                    else if (FhirResource.Name.Count == 1)
                        return FhirResource.Name[0];
                    else
                        return new HumanName
                        {
                            Given = GetInformalGivenName(),
                            Family = GetInformalFamilyName()
                        };
                else
                    return null;
            }
        }
        [JsonIgnore]
        public HumanName FormalHumanName
        {
            get
            {
                if (FhirResource != null && FhirResource.Name != null)
                {
                    if (FhirResource.Name.Count == 0)
                        return null;
                    else if (FhirResource.Name.Count == 1)
                        return FhirResource.Name[0];
                    else
                    {
                        // Goes backwards, so a name with no Use wins first, then Official, Usual,
                        // Nickname and Anonymous. The result is null when no name has one of these
                        // uses.
                        for (int i = InformalNameUsePriority.Count - 1; i >= 0; i--)
                        {
                            var use = InformalNameUsePriority[i];
                            var usedNames = NamesByUse(FhirResource.Name, use);
                            if (usedNames != null && usedNames.Any())
                                return usedNames[0];
                        }
                        return null;
                    }
                }
                else
                    return null;
            }
        }

        [JsonIgnore]
        public string MobilePhoneNumber
        {
            get
            {
                // An empty number is turned into null, so callers only need to check for null.
                var mobile = FhirResource.Telecom.GetMobilePhoneNumber();
                if (!string.IsNullOrEmpty(mobile))
                    return mobile;
                return null;
            }
        }

        [JsonIgnore]
        [NotMapped]
        public string UserLookupId
        {
            get
            {
                var value = FhirResource?.GetStringExtension(UriUserLookup);
                return value ?? null;
            }
            set
            {
                FhirResource?.SetStringExtension(UriUserLookup, value ?? null);
            }
        }

        [JsonIgnore]
        [NotMapped]
        public string EmailAddress
        {
            get
            {
                var value = FhirResource.Telecom.GetEmailAddress();
                if (!string.IsNullOrEmpty(value))
                    return value;
                return null;
            }
            // Writing goes through the telecom helper on the same Telecom list that the getter
            // reads.
            set { FhirResource.Telecom.SetEmailAddress(value); }
        }

        /// <summary>
        /// Returns the name's Text when it is set. Otherwise it joins the non-blank prefixes, given
        /// names, family name and suffixes with spaces and trims the result. For example, Prefix
        /// ["Dr"], Given ["Ann"] and Family "Lee" give "Dr Ann Lee". The result is "" when there is
        /// no formal name.
        /// </summary>
        public string GetFormalHumanNameDisplayText()
        {
            var hName = FormalHumanName;
            if (hName == null)
                return "";
            if (!string.IsNullOrWhiteSpace(hName.Text))
                return hName.Text;
            var bld = new StringBuilder();
            foreach (var pref in hName.Prefix)
            {
                if (!string.IsNullOrWhiteSpace(pref))
                    bld.Append(pref + " ");
            }
            foreach (var given in hName.Given)
            {
                if (!string.IsNullOrWhiteSpace(given))
                    bld.Append(given + " ");
            }
            bld.Append(hName.Family + " ");
            foreach (var suffix in hName.Suffix)
            {
                if (!string.IsNullOrWhiteSpace(suffix))
                    bld.Append(suffix + " ");
            }
            var displayName = bld.ToString();
            if (!string.IsNullOrWhiteSpace(displayName))
                return displayName.Trim();
            return "";
        }

        /// <summary>
        /// Handle the IdNRs style of receiving single names.
        /// </summary>
        [JsonIgnore]
        public string InformalGivenName
        {
            get
            {
                var hName = InformalHumanName;
                // Only the first given name is returned, so for Given ["Ann","Marie"] the result
                // is "Ann".
                if (hName != null && hName.Given != null && hName.Given.Any())
                    return hName.Given.ToList()[0];
                else
                    return "";
            }
            set
            {
                // UpdateHumanName adds to and removes from Name, so the list has to exist before
                // it runs.
                if (FhirResource.Name == null)
                    FhirResource.Name = new List<HumanName>();
                var hName = InformalHumanName;
                // The current family name is passed along unchanged, so only the given part
                // changes.
                UpdateHumanName(hName, value, hName?.Family);
            }
        }
        /// <summary>
        /// Handle the IdNRs style of receiving single names.
        /// </summary>
        [JsonIgnore]
        public string InformalFamilyName
        {
            get
            {
                var hName = InformalHumanName;
                if (hName != null && hName.Family != null && hName.Family.Any())
                    return hName.Family;
                else
                    return "";
            }
            set
            {
                if (FhirResource.Name == null)
                    FhirResource.Name = new List<HumanName>();
                var hName = InformalHumanName;
                // The current first given name is passed along unchanged, so only the family part
                // changes.
                UpdateHumanName(hName, hName?.Given?.FirstOrDefault(), value);
            }
        }
        void UpdateHumanName(HumanName hName, string given, string family)
        {
            // With no name yet, a new Usual name is appended. A null given is stored as a
            // one-element list that holds null.
            if (hName == null)
            {
                hName = new HumanName
                {
                    Use = HumanName.NameUse.Usual,
                    Given = new List<string> { given },
                    Family = family
                };
                FhirResource.Name.Add(hName);
            }
            else if(given==null && family == null)
            {
                // When both parts are null, the name is removed.
                FhirResource.Name.Remove(hName);
            }
            else if (!FhirResource.Name.Any(n => ReferenceEquals(n, hName)))
            {
                // A merged informal name is not stored itself, so each changed part is written to
                // the entry it is read from.
                if (given != hName.Given?.FirstOrDefault())
                {
                    // Writes to the entry the getter reads the given name from. If no entry has a
                    // given name, it falls back to the first entry in priority order, and if that
                    // also fails the change is dropped.
                    var entry = InformalEntry(n => n.Given != null && n.Given.Any()) ?? InformalEntry(n => true);
                    if (entry != null)
                        entry.Given = new List<string> { given };
                }
                if (family != hName.Family)
                {
                    var entry = InformalEntry(n => n.Family != null && n.Family.Any()) ?? InformalEntry(n => true);
                    if (entry != null)
                        entry.Family = family;
                }
            }
            else
            {
                // A stored name is replaced by a deep copy that is appended at the end of Name, so
                // the order of names changes. Given becomes a single-item list, which drops any
                // other given names: ["Ann","Marie"] set to "Anne" gives ["Anne"].
                var newName = hName.DeepCopy();
                newName.Given = new List<string> { given };
                newName.Family = family;
                FhirResource.Name.Remove(hName);
                FhirResource.Name.Add(newName);
            }
        }

        /// <summary>
        /// The first name of each use, in priority order, that has the part asked for. A name whose
        /// period has already ended is skipped, and the next use in priority is tried. The end is
        /// read as a DateTimeOffset and its DateTime part is compared with UtcNow.
        /// </summary>
        private HumanName InformalEntry(Func<HumanName, bool> hasPart)
        {
            foreach (var use in InformalNameUsePriority)
            {
                // Only the first name of each use is tested. If that name lacks the part or has
                // expired, the next use is tried instead of the next name of the same use.
                var hName = NamesByUse(FhirResource.Name, use).FirstOrDefault();
                if (hName != null && hasPart(hName) &&
                    !(hName.Period != null && hName.Period.EndElement != null &&
                      hName.Period.EndElement.ToDateTimeOffset(TimeSpan.Zero).DateTime < DateTime.UtcNow))
                    return hName;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no entry has a given name, which the merged InformalHumanName then
        /// carries as its Given.
        /// </summary>
        protected List<string> GetInformalGivenName() =>
            InformalEntry(n => n.Given != null && n.Given.Any())?.Given.ToList();

        protected string GetInformalFamilyName() =>
            InformalEntry(n => n.Family != null && n.Family.Any())?.Family;

        /// <summary>
        /// A null list gives an empty list, and null entries are skipped. A null use matches names
        /// with no Use.
        /// </summary>
        protected List<HumanName> NamesByUse(List<HumanName> names, HumanName.NameUse? use)
        {
            var retVal = new List<HumanName>();
            if (names != null)
            {
                foreach (var name in names)
                {
                    if (name != null && name.Use == use)
                    {
                        retVal.Add(name);
                    }
                }
            }
            return retVal;
        }

        [JsonIgnore]
        public List<ResourceReference> CareProviders
        {
            get { return FhirResource.GeneralPractitioner; }
        }

        public List<FhirDocument<Practitioner>> GetCareProviders(IDocumentStore repo)
        {
            var cps = CareProviders;
            // When the resource has no GeneralPractitioner list the result is null, not an empty
            // list.
            if (cps == null) return null;
            var result = new List<FhirDocument<Practitioner>>();
            foreach (var cp in cps)
            {
                // Each reference is loaded through the repository one by one, in list order, so
                // the result lines up index for index with CareProviders.
                result.Add(cp.LoadResource<FhirDocument<Practitioner>>(repo));
            }
            return result;
        }

        [JsonIgnore]
        public List<string> CareProviderIds
        {
            get
            {
                var cps = CareProviders;
                if (cps == null) return null;
                var result = new List<string>();
                foreach (var cp in cps)
                {
                    // Gives each reference's store id in the same order as CareProviders.
                    result.Add(cp.GetCouchbaseId());
                }
                return result;
            }
        }


        [JsonIgnore]
        public string AppVersion
        {
            get { return FhirResource.GetStringExtension(UriAppVersion); }
            set { FhirResource.SetStringExtension(UriAppVersion, value); }
        }

        [JsonIgnore]
        public IEnumerable<Tag> Tags
        {
            // Every read deserializes the extension again and returns a new list, so changing the
            // returned items or list leaves the stored tags unchanged until Tags is set.
            get { return FhirResource.GetJsonExtension<List<Tag>>(UriTags) ?? new List<Tag>(); }// it's possible to get the default instance of theis FHIRResource, so `GetExtension` get a null reference exception
            // The value is copied into a new List before it is stored, and a null value throws
            // ArgumentNullException.
            set { FhirResource.SetJsonExtension(UriTags, new List<Tag>(value)); }
        }

        public class Tag
        {
            public Tag(string type, string value, float priority = 1.0f)
            {
                Type = type;
                Value = value;
                Priority = priority;
            }

            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }

            [JsonProperty(PropertyName = "value")]
            public string Value { get; set; }

            [JsonProperty(PropertyName = "pri")]
            public float Priority { get; set; }

            /// <summary>
            /// Keeping new & backward compatibility.
            /// </summary>
            public void SetAnti()
            {
                // Marks the tag as an anti-tag by adding the content prefix to the front of Value.
                Value = Content.ContentTag.VirtualAntiTagPrefix + Value;
            }

            public string BaseTag()
            {
                // Gives the tag value without any anti-tag marking, so a tag and its anti-tag
                // compare equal here. AddTag relies on this.
                return Content.ContentTag.BaseTag(Value);
            }
        }

        public void AddTag(Tag tag, bool multiChoice = true)
        {
            // A null tag is ignored.
            if (tag == null) { return; }
            List<Tag> newTags;
            if (Tags == null)
                newTags = new List<Tag>();
            else if (Tags.Contains(tag))
                return;
            else if (!multiChoice)
            {
                // SingleOrDefault throws InvalidOperationException when more than one stored tag
                // already has this type.
                var foundTag = Tags.SingleOrDefault(t => t != null && t.Type == tag.Type);
                if (foundTag != null)
                {
                    // For a single-choice type, the new tag replaces the stored one only when its
                    // priority is equal or higher. For example, a new tag with priority 1.0 leaves
                    // a stored tag with priority 2.0 as it is. The method returns in both cases.
                    Tags = Tags
                        .Select(t => t.Type == tag.Type && tag.Priority >= t.Priority ? tag : t)
                        .ToArray();
                    return;
                }
                else
                    newTags = new List<Tag>(Tags);
            }
            else
                newTags = new List<Tag>(Tags);
            // there should not be old and new version tags added together,
            // and there can be only one anti-tag for a tag if 2 or more anti-tag added, make sure it's not addup. 
            newTags.RemoveAll((t) => t.BaseTag().Equals(tag.BaseTag()));
            // The new tag is appended after any tag with the same base tag is removed, so at most
            // one of a tag and its anti-tag remains stored.
            newTags.Add(tag);
            Tags = newTags;
        }

        [JsonIgnore]
        public string NickName
        {
            get { return FhirResource.GetStringExtension(UriNickName); }
            set { FhirResource.SetStringExtension(UriNickName, value); }
        }

        [JsonIgnore]
        public DateTimeOffset? OnboardingStartedOn
        {
            // Reads and writes go through the shared DateTimeOffset extension helpers, not the
            // JSON-string format used by StartDate and EndDate.
            get { return FhirResource.GetDateTimeOffsetExtension(UriOnboardingStartedOn); }
            set { FhirResource.SetDateTimeOffsetExtension(UriOnboardingStartedOn, value); }
        }

        [JsonIgnore]
        public DateTimeOffset? OnboardingCompletedOn
        {
            get { return FhirResource.GetDateTimeOffsetExtension(UriOnboardingCompletedOn); }
            set { FhirResource.SetDateTimeOffsetExtension(UriOnboardingCompletedOn, value); }
        }

        [JsonIgnore]
        public IdmUserType UserType
        {
            get
            {
                int? type = FhirResource.GetIntExtension(UriUserType);
                // A missing value, or a number that is not a defined IdmUserType, reads as
                // Default.
                if (type.HasValue && Enum.IsDefined(typeof(IdmUserType), type.Value))
                    return (IdmUserType)type.Value;
                else
                    return IdmUserType.Default;
            }
            set
            {
                // Stored as the enum's number, so reordering IdmUserType would change what stored
                // records mean.
                FhirResource.SetIntExtension(UriUserType, (int)value);
            }
        }
        [JsonIgnore]
        public IdmAuthType AuthType
        {
            get
            {
                int? type = FhirResource.GetIntExtension(UriAuthType);
                // A missing or undefined number reads as None.
                if (type.HasValue && Enum.IsDefined(typeof(IdmAuthType), type.Value))
                    return (IdmAuthType)type.Value;
                else
                    return IdmAuthType.None;
            }
            set
            {
                FhirResource.SetIntExtension(UriAuthType, (int)value);
            }
        }

        [JsonIgnore]
        public EmailVerificationStatus EmailVerification
        {
            get
            {
                var type = FhirResource.GetStringExtension(UriEmailVerification);
                EmailVerificationStatus status = EmailVerificationStatus.None;
                // The value is stored by enum name. Blank or unparseable text reads as None, and
                // Enum.TryParse also accepts a numeric string such as "2", which gives Verified.
                if (!string.IsNullOrWhiteSpace(type) && Enum.TryParse(type, out status))
                    return status;
                else
                    return EmailVerificationStatus.None;
            }
            set
            {
                var type = value.ToString();
                FhirResource.SetStringExtension(UriEmailVerification, type);
            }
        }
    }
}
