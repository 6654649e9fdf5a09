using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANBEREX.Common.Mobile.Core.Utilities
{
    /// <summary>
    /// Extension methods for reading enum descriptions and serialized names.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The Description attribute's text of a named member, else null.
        /// </summary>
        public static string GetEnumDescriptionValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes && attributes.Length > 0
                ? attributes[0].Description
                : null;
        }

        /// <summary>
        /// The name a member is serialized under: its EnumMember attribute's value, else its name.
        /// </summary>
        public static string GetEnumMemberAttrValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(EnumMemberAttribute), false) is EnumMemberAttribute[] attributes && attributes.Length > 0 && attributes[0].Value != null
                ? attributes[0].Value
                : value.ToString();
        }

        /// <summary>
        /// The member serialized under the name, or named so.
        /// </summary>
        public static bool TryGetEnum<T>(string name, out T result) where T : struct, Enum
        {
            foreach (T member in Enum.GetValues(typeof(T)))
            {
                if (member.GetEnumMemberAttrValue() == name)
                {
                    result = member;
                    return true;
                }
            }
            return Enum.TryParse(name, out result);
        }
    }
}
