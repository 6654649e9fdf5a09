using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Models.ThirdParties;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// This holds third party device and app info for associated with usages
    /// that developers can use to attribute this data to particular data sets
    /// or watch by their ids.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class ThirdPartyDeviceAppSet : DocBaseModel
    {
        public const string IdPrefixDevice = "device";
        public const string IdPrefixApp = "app";

        public static string CreateId(string userId)
        {
            // Null, empty and whitespace ids are rejected, so the constructor taking a user also
            // throws for a null user.
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Invalid user id", nameof(userId));
            }

            // There is one set per user, e.g. user "u1" gives "device..app..u1".
            return $"{IdPrefixDevice}..{IdPrefixApp}..{userId}";
        }

        public ThirdPartyDeviceAppSet()
        {
        }

        public ThirdPartyDeviceAppSet(IdmUser user) : this(user?.Id)
        {
        }

        public ThirdPartyDeviceAppSet(string userId)
        {
            Id = CreateId(userId);
            SubjectId = userId;
            // Unlike the other models shown, the doc type is set explicitly here.
            DocType = CreateDocType(typeof(ThirdPartyDeviceAppSet));
            this.UserId = userId;
        }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// This list is null until assigned.
        /// </summary>
        [JsonProperty("devicesAndApps")]
        public List<ThirdPartyDeviceApp> DevicesAndApps { get; set; }
    }
}
