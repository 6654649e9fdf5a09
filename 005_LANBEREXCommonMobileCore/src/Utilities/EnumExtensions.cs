using System;
using System.ComponentModel;

namespace LANBEREX.Common.Mobile.Core.Utilities
{
    /// <summary>
    /// Extension methods for reading enum descriptions.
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
    }
}
