/*
 * Pulls a deep-link target out of an incoming URI's query string and keeps it in static state
 * until cleared. AddLink parses and stores the target, Consume reads it without clearing it, and
 * Reset clears it, so callers read and then reset.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Linq;
using System.Net;

namespace LANBEREX.IDM.Mobile.Services
{
	public static class ExternalDeepLinker
	{
		private static string ExternalUrl { get; set; }

		public static bool AddLink(Uri uri)
		{
			var targetUrl = uri?.ToString().Trim();

			if(string.IsNullOrEmpty(targetUrl))
				return false;

			try
			{
				// Takes the text after the first '?'; with no '?', IndexOf gives -1 and the whole
				// string is used. It splits on '&' or ';', then on '='. Values containing '=' are
				// rejoined, keys without a value map to "", and repeated keys are joined with
				// commas, so "a=1&a=2" yields a -> "1,2".
				var parameters = targetUrl.Substring(targetUrl.IndexOf('?') + 1)
                    .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                    .GroupBy(parts => parts[0],
                             parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : (parts.Length > 1 ? parts[1] : ""))
                    .ToDictionary(grouping => grouping.Key, grouping => string.Join(",", grouping));
                if (parameters.ContainsKey("af_deeplink") || parameters.ContainsKey("af_force_deeplink")) {
                    // If af_dp is absent, the indexer throws KeyNotFoundException, which the catch
                    // logs before returning false.
                    ExternalUrl = WebUtility.UrlDecode(parameters["af_dp"]);
                    return true;
                }
			}
			catch (Exception e)
			{
                Logger.Error("error while decoding external url, " + targetUrl, e);
			}

			return false;
		}

		public static string Consume()
		{
			return ExternalUrl;
		}

		public static void Reset()
		{
			ExternalUrl = null;
		}
	}
}
