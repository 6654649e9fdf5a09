namespace LANBEREX.IDM.Mobile.Utils
{
    /// <summary>
    /// Turns the HTML body of a legal document (terms and conditions, privacy notice) into a page
    /// a web view can show.
    /// </summary>
    public static class LegalDocsHtmlUtils
    {
        /// <summary>
        /// Wraps the body in an HTML page scaled to the device width, padded by padding pixels.
        /// </summary>
        public static string WrapLegalDocInHtml(string bodyHtml, int padding = 0)
        {
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/></head>"
                   + $"<body style=\"margin:0;padding:{padding}px\">{bodyHtml}</body></html>";
        }
    }
}
