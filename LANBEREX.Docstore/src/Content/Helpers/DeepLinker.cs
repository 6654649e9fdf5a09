/*
 * Builds and recognises app deep-link URLs that begin with AppBaseUrl. The Extension overload
 * reads the action, destination, path and arguments from the extension's JSON, accepting each key
 * capitalised or lowercase. It passes them to the string overload, which assembles
 * base/destination/path?key=value&... . BuildArticleDeepLinkUrl produces the content/article form
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using LANBEREX.Docstore.Content.Extensions;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content.Helpers
{
    public class DeepLinker
    {
        private static string AttrAction = "Action";
        private static string AttrDestination = "Destination";
        private static string AttrPath = "Path";
        private static string AttrArguments = "Arguments";

        private static string ActionDeepLink = "deeplink";

        private static string PathArticle = "article";
        private static string PathContent = "content";

        // LANBEREX App
        private static string AppBaseUrl = "bdralrenor://v0001";

        public static string BuildAppDeepLink(Extension extension, String destinationContentId = null)
        {

            JObject ext = extension.Value;
            // The capitalised key is tried first, with the lowercase key as its default. The
            // empty-string fallback keeps ToLower from running on null. Only an action of
            // "deeplink", in any case, produces a link; anything else returns null.
            if (JsonParser.GetString(ext, AttrAction, JsonParser.GetString(ext, AttrAction.ToLower(), String.Empty)).ToLower() == ActionDeepLink)
            {
                string destination = JsonParser.GetString(ext, AttrDestination, JsonParser.GetString(ext, AttrDestination.ToLower(), null));
                string path = JsonParser.GetString(ext, AttrPath, JsonParser.GetString(ext, AttrPath.ToLower(), null));
                JObject argJson = (JObject)JsonParser.GetValue(ext, AttrArguments, JsonParser.GetValue(ext, AttrArguments.ToLower(), null));
                Dictionary<string, string> arguments = null;
                if (argJson != null)
                {
                    arguments = argJson.ToObject<Dictionary<string, string>>();
                }
                // A content id replaces any path with "article/<id>" and supplies "content" as the
                // destination when none is given. For example, id "abc" yields AppBaseUrl +
                // "/content/article/abc".
                if (!String.IsNullOrEmpty(destinationContentId))
                {
                    // Article
                    if (String.IsNullOrEmpty(destination))
                    {
                        destination = PathContent;
                    }
                    path = PathArticle + "/" + destinationContentId;
                }
                return BuildAppDeepLink(destination, path, arguments);
            }

            return null;
        }

        public static string BuildAppDeepLink(String destination, String path = null, Dictionary<string, string> arguments = null)
        {
            // Without a destination there is no link, and the result is null.
            if (!String.IsNullOrEmpty(destination))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(AppBaseUrl);

                // destination
                sb.Append("/" + destination);

                // path
                if (!String.IsNullOrEmpty(path))
                {
                    sb.Append("/" + path);
                }

                if (arguments != null)
                {
                    string strArgs = "";

                    // arguments
                    foreach (var arg in arguments)
                    {
                        if (strArgs.Length > 0)
                        {
                            strArgs += "&";
                        }
                        // Keys are appended as they are and only values are URL-encoded, in
                        // dictionary order; {"q": "a b"} becomes "?q=a+b".
                        strArgs += arg.Key + "=" + HttpUtility.UrlEncode(arg.Value);
                    }

                    // add to end of sb if there are arguments to add...
                    if (strArgs.Length > 0)
                    {
                        sb.Append("?" + strArgs);
                    }
                }
                return sb.ToString();
            }
            return null;
        }

        public static Boolean IsDeepLinkUrl(String url)
        {
            // The URL is lowercased before the prefix test, so a mixed-case URL still matches the
            // lowercase AppBaseUrl.
            return (!String.IsNullOrEmpty(url) && url.ToLower().StartsWith(AppBaseUrl));
        }

        // This method is to build deeplink url to navigate to a particular content
        public static string BuildArticleDeepLinkUrl(String destinationContentId)
        {
            // Returns an empty string rather than null for a blank id, unlike the other builders.
            string articleDeepLink = String.Empty;
            if (!String.IsNullOrWhiteSpace(destinationContentId))
            {
                articleDeepLink = DeepLinker.AppBaseUrl + "/" + DeepLinker.PathContent + "/" + DeepLinker.PathArticle + "/" + destinationContentId;
            }
            return articleDeepLink;
        }

    }
}
