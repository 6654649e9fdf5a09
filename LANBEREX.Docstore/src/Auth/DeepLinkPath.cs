/*
 * Matches a request path against a deep-link pattern made of a fixed Path followed by one slash
 * segment for each entry in Variables. Text from the first '?' onward is ignored. If the
 * lowercased prefix equals Path, the result is FULL with no values. If the prefix matches the
 * regex built here, the result is PARTIAL with a dictionary from variable name to segment. Null
 * input, or any other path, gives NOMATCH.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace LANBEREX.Docstore.Auth
{
	public class DeepLinkPath
	{
		public enum MatchType { FULL, PARTIAL, NOMATCH};

		public string Path { get; set; }
		public string Destination { get; set; }

		public Tuple<MatchType, Dictionary<string, string>> Match(string pathToCompare)
		{
			Tuple<MatchType, Dictionary<string, string>> ret = null;
			if (pathToCompare != null)
			{
				string pathPrefix = pathToCompare;
				if(pathToCompare.IndexOf("?") != -1)
				{
					pathPrefix = pathToCompare.Substring(0, pathToCompare.IndexOf("?"));
				}

				// Full Match
				if(pathPrefix.ToLower() == Path)
				{
					ret = new Tuple<MatchType, Dictionary<string, string>>(MatchType.FULL, null);
				}
				else if(Variables != null && Variables.Count > 0)
				{
					string regex = "(" + Path + ")";
					foreach(string v in Variables)
					{
						// Each variable adds one slash-led segment group. For example, Path
						// "/article" with Variables ["id"] builds "(/article)(/[A-Za-z0-9_]+)$".
						// The path "/article/abc123" then gives group 1 "/article" and group 2
						// "/abc123", and Substring(1) drops the slash, so id becomes "abc123".
						regex += "(/[A-Za-z0-9_]+)";
					}
					regex += "$";

					if(Regex.IsMatch(pathPrefix, regex) || Regex.IsMatch(pathPrefix.ToLower(), regex))
					{
						MatchCollection matches = Regex.Matches(pathPrefix, regex);
						if(matches.Count == 0)
						{
							matches = Regex.Matches(pathPrefix.ToLower(), regex);
						}

						// matches shouldn't have more than 1
						foreach(Match m in matches)
						{
							if(m.Groups.Count == Variables.Count + 2 && m.Groups[1].Value == Path)
							{
								Dictionary<string, string> paramVariables = new Dictionary<string, string>();

								int idx = 2; // idx[0] is the containing group, idx[1] is Path
								foreach(string v in Variables)
								{
									if(idx < m.Groups.Count)
									{
										string capture = m.Groups[idx++].Value;
										paramVariables.Add(v, capture.Substring(1));
									}
								}

								if(paramVariables.Count == Variables.Count)
								{
									ret = new Tuple<MatchType, Dictionary<string, string>>(MatchType.PARTIAL, paramVariables);
								}
							}
						}
					}
				}
			}

			if(ret == null)
			{
				ret = new Tuple<MatchType, Dictionary<string, string>>(MatchType.NOMATCH, null);
			}

			return ret;
		}

		public List<string> Variables { get; set; } = new List<string>();
	}

}
