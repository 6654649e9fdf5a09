using System;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Utils
{
    /// <summary>
    /// URL helpers for local files shown in a web view.
    /// </summary>
    public static class UrlUtils
    {
        /// <summary>
        /// Escapes each segment of a path and keeps its separators, so "/files/My Report.pdf"
        /// becomes "/files/My%20Report.pdf".
        /// </summary>
        public static string UrlEncode(string path)
        {
            return string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
        }
    }
}
