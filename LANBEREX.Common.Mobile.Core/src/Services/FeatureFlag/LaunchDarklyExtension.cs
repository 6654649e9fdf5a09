/*
 * Converts between string dictionaries and LaunchDarkly user custom attributes: one extension adds
 * each pair as a custom attribute on a user builder, the other reads a built user's custom
 * attributes into a new dictionary.
 */
using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services.FeatureFlag
{
    public static class LaunchDarklyExtension
    {
        public static LaunchDarkly.Sdk.IUserBuilderCanMakeAttributePrivate AddUserAttributes(
            this LaunchDarkly.Sdk.IUserBuilderCanMakeAttributePrivate user,
            Dictionary<string, string> userTags)
        {
            // Null or empty tags return the builder unchanged.
            if (userTags == null || userTags.Count == 0)
            {
                return user;
            }

            foreach (var pair in userTags)
            {
                user.Custom(pair.Key, pair.Value);
            }

            return user;
        }

        public static Dictionary<string, string> GetUserAttributes(this LaunchDarkly.Sdk.User user)
        {
            var userAttributes = new Dictionary<string, string>();
            foreach (var pair in user.Custom)
            {
                // Each value's JSON text is deserialized as a string, so a stored "gold" comes
                // back as gold without quotes.
                userAttributes.Add(pair.Key, Newtonsoft.Json.JsonConvert.DeserializeObject<string>(pair.Value.ToJsonString()));
            }

            return userAttributes;
        }
    }
}
