using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Utils
{
    /// <summary>
    /// Joins list items into one text, as analytics properties and answer summaries show them.
    /// </summary>
    public static class DelimiterHelper
    {
        public const string Delimiter = ", ";

        public static string DelimitList(this IEnumerable<string> items)
        {
            return items == null ? string.Empty : string.Join(Delimiter, items);
        }
    }
}
