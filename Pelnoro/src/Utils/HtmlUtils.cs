namespace Pelnoro.Utils
{
    public static class HtmlUtils
    {
        /// <summary>
        /// A whole HTML page holding body, in the app's font at fontSize points.
        /// </summary>
        public static string WrapInHtml(string body, string fontSize)
        {
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
                $"<style>body {{ font-family: SourceSansPro; font-size: {fontSize}pt; margin: 0; }}</style>" +
                $"</head><body>{body}</body></html>";
        }
    }
}
