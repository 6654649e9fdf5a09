/*
 * Returns the text of the first DescriptionAttribute on an enum member, or null when the member
 * has none.
 */
using System;
using System.ComponentModel;

namespace LANBEREX.Docstore.Utilities
{
	/// <summary>
	/// Extension methods for reading enum descriptions.
	/// </summary>
	public static class EnumExtensions
	{
		public static string GetEnumDescriptionValue(this Enum value)
		{
			string output = null;
			// A value that matches no single named member makes GetField return null, and the
			// chained call then throws.
			if (value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] descriptionAttributes && descriptionAttributes.Length > 0)
			{
				output = descriptionAttributes[0].Description;
			}

			return output;
		}
	}
}
