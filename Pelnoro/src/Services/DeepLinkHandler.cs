/*
 * Turns incoming app links into in-app navigation and opens outgoing URLs. The constructor loads
 * the configured link schemes and sorts them so the highest numbered version is tried first.
 * OnAppLinkReceived matches the link against a scheme's prefix and strips it. It then gathers
 * query arguments and path parameters into one dictionary and picks a destination key from the
 * scheme's path map. GetDestinationPath turns that key into a view model name. A context stored by
 * LaunchUrl takes the place of the parsed arguments on the next received link, and is then
 * cleared.
 */
using LANBEREX.Common.Mobile.Core.Logging;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    public class DeepLinkHandler : IDeepLinkHandler
    {
        /// <summary>
        /// The service is looked up again on every access instead of being cached in a field.
        /// </summary>
        private IAnalyticsService analyticsService => IoCRegistry.Locate<IAnalyticsService>();

        protected IBDNavigationService navigationService;

        protected IErrorHandler errorHandler;

        /// <summary>
        /// Stays null when the configuration has no deep-linker options or schemes, and every
        /// received link is then ignored.
        /// </summary>
        protected List<DeepLinkerScheme> schemes;

        /// <summary>
        /// The destination navigation context.
        /// </summary>
        protected object DestinationNavigationContext;

        public DeepLinkHandler(IBDNavigationService navigationService, IErrorHandler errorHandler, IConfigBuilder appConfigBuilder)
        {
            // Sorts by version in descending order so that FirstOrDefault in OnAppLinkReceived
            // prefers newer versions. For example, Versions "v3", "v12" and "" are tried in the
            // order v12, v3, then the empty one.
            schemes = appConfigBuilder.GetAppConfiguration().GetJson<DeepLinkerOptions>(@"appconfiguration-deep-linker-options")?.Schemes?.OrderByDescending(dls =>
            {
                // The first character of Version is skipped as a prefix, so "v12" parses as 12.
                var version = dls?.Version?.Length > 0 ? dls.Version.Substring(1) : null;
                if (version != null)
                {
                    if (long.TryParse(version, out var ver))
                    {
                        return ver;
                    }
                }

                // An empty, missing or non-numeric Version sorts as -1, after every parsed
                // version.
                return -1;
            }).ToList();

            this.navigationService = navigationService;
            this.errorHandler = errorHandler;
        }

        /// <summary>
        /// Registers an index view model link to make it searchable from Android Start.
        /// Note that this is not applicable for iOS applications, and not currently used.
        /// </summary>
        /// <returns>The link.</returns>
        /// <param name="viewModel">View model.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="icon">Icon.</param>
        public string RegisterLink(string viewModel, string parameter, string title, string description, string icon = null)
        {
            throw new NotImplementedException(@"You must register a website with Firebase and set up the association with the app to enable indexing and allow registering these links.");
        }

        /// <summary>
        /// Removes a view model link from App Indexing.
        /// Note that this is not applicable for iOS applications, and not currently used.
        /// </summary>
        /// <returns>The link.</returns>
        /// <param name="url">URI of app link.</param>
        public void DeregisterLink(string url)
        {
            throw new NotImplementedException(@"You must register a website with Firebase and set up the association with the app to enable indexing and allow registering these links.");
        }

        /// <summary>
        /// Gets the currently registered URLs.
        /// Note that this is not applicable for iOS applications, and not currently used.
        /// </summary>
        /// <returns>The registered URLs.</returns>
        public IEnumerable<string> GetRegisteredLinks()
        {
            throw new NotImplementedException(@"You must register a website with Firebase and set up the association with the app to enable indexing and allow registering these links.");
        }

        public void LaunchUrl(string url, object context = null)
        {
            if (!string.IsNullOrEmpty(url))
            {
                errorHandler.LogInfo(this, @"DeepLinkHandler:LaunchUrl with URI:" + url);
                // new Uri throws for a string that is not a valid absolute URI, and the context
                // below is then not stored.
                Device.OpenUri(new Uri(url));
                // The context is kept until the next OnAppLinkReceived uses it, and a null context
                // leaves any earlier stored one in place.
                if (context != null)
                {
                    // If the context is provided by the deeplink, this will override the context from the previous action 
                    this.DestinationNavigationContext = context;
                }
            }
            else
            {
                errorHandler.LogError(this, @"Launch URL is null");
            }
        }

        public virtual void OnAppLinkReceived(Uri uri)
        {
            string action = null;
            Dictionary<string, string> filterArguments = null;

            DeepLinkerScheme matchingScheme = null;

            try
            {
                var url = uri?.ToString().Trim();

                // Search for deep linker scheme
                errorHandler.LogInfo(this, @"OnAppLinkReceived with URI:" + url);

                var comparisonType = StringComparison.InvariantCultureIgnoreCase;

                // This return leaves the method before the analytics and navigation at its end, so
                // a null link or an empty scheme list causes no navigation at all.
                if (url == null || schemes == null || schemes.Count < 1)
                {
                    return;
                }

                // The match test includes the host, and so does the removal below.
                matchingScheme = schemes?.FirstOrDefault(s =>
                {
                    string searchString = s.AppScheme + "://";
                    if (!string.IsNullOrEmpty(s.Host))
                    {
                        searchString += s.Host + "/";
                    }
                    searchString += s.Version;
                    return url.StartsWith(searchString, comparisonType);
                });

                if (matchingScheme != null)
                {
                    var uriWithoutScheme = Remove(url, matchingScheme.AppScheme + "://" + (string.IsNullOrEmpty(matchingScheme.Host) ? "" : matchingScheme.Host + "/") + matchingScheme.Version, comparisonType)
                        .TrimStart('/');

                    // Is there a 'Filter', e.g. an argument passed as part of the string
                    if (uriWithoutScheme != null
                        && uriWithoutScheme.Contains('?'))
                    {
                        var startIndex = uriWithoutScheme.IndexOf('?');

                        // Record the filter arguments
                        var argumentString = uriWithoutScheme.Substring(startIndex + 1);
                        var args = argumentString?.Split('&');
                        if (args != null && args.Length > 0)
                        {
                            foreach (var arg in args)
                            {
                                // Only the text between the first and second '=' is kept, so
                                // "a=b=c" stores "b", and a pair with no '=' is dropped. A
                                // repeated key makes Add throw, and the catch below then logs the
                                // error.
                                var argParts = arg.Split('=');
                                if (argParts != null && argParts.Length > 1)
                                {
                                    filterArguments = filterArguments ?? new Dictionary<string, string>();
                                    filterArguments.Add(argParts[0], argParts[1]);
                                }
                            }
                        }

                        //Trim the filter string off
                        uriWithoutScheme = uriWithoutScheme.Remove(startIndex);
                    }

                    // A scheme without a path map leaves action null, which GetDestinationPath
                    // turns into the root page.
                    if (matchingScheme.PathToNavKeyMap != null)
                    {
                        // A link that is only the prefix, or only slashes, uses the map entry
                        // under the empty key if there is one.
                        if (string.IsNullOrEmpty(uriWithoutScheme?.Trim('/')))
                        {
                            // Try the navigation key from an empty path
                            if (matchingScheme.PathToNavKeyMap.ContainsKey(""))
                            {
                                action = matchingScheme.PathToNavKeyMap[""].Destination;
                            }
                        }
                        else
                        {
                            Dictionary<string, string> parameters = null;

                            // A FULL match stops the search. A PARTIAL match is kept but can be
                            // replaced by a later PARTIAL or FULL one, so the result depends on
                            // the map's enumeration order.
                            foreach (var path in matchingScheme.PathToNavKeyMap)
                            {
                                var test = path.Value.Match(uriWithoutScheme);
                                if (test.Item1 == DeepLinkPath.MatchType.FULL || test.Item1 == DeepLinkPath.MatchType.PARTIAL)
                                {
                                    // We found a match
                                    action = path.Value.Destination;
                                    parameters = test.Item2;

                                    if (test.Item1 == DeepLinkPath.MatchType.FULL)
                                    {
                                        // We found an exact match so we can stop looking
                                        break;
                                    }
                                }
                            }

                            if (parameters != null)
                            {
                                filterArguments = filterArguments ?? new Dictionary<string, string>();

                                // Path parameters are searched for in the original, untrimmed link
                                // rather than in uriWithoutScheme.
                                var inputURL = uri?.ToString().Trim();

                                // We found a match with parameters. These need to be moved into the filter parameters, then replaced into the URL
                                foreach (var parameter in parameters)
                                {
                                    var value = parameter.Value;

                                    // The URL is lowercased but the value is not, so the search
                                    // only finds values that are already lowercase. When found,
                                    // the same span of the original URL is taken, which brings
                                    // back its original casing: for value "abc" in ".../ABC",
                                    // "ABC" is stored.
                                    var valueIndex = inputURL.ToLowerInvariant().IndexOf("/" + value, System.StringComparison.InvariantCulture);

                                    if (valueIndex > -1)
                                    {
                                        value = inputURL.Substring(valueIndex + 1, value.Length);
                                    }

                                    // A query argument with the same key wins over a path
                                    // parameter.
                                    if (!filterArguments.ContainsKey(parameter.Key))
                                    {
                                        filterArguments.Add(parameter.Key, value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex != null)
                {
                    // Attaches the link and the matched scheme to the exception for the log.
                    // Parsing stops, but navigation below still runs with whatever action and
                    // arguments were set before the failure.
                    ex.Data.Add(@"uri", uri?.ToString());
                    ex.Data.Add(@"scheme", matchingScheme?.ToString());
                }

                errorHandler.LogError(this, @"Failure parsing app link url", ex);
            }

            // Tracks the resolved navigation key under "URL", which is null when nothing matched.
            analyticsService.TrackEventInBackground(@"Deep Link - Clicked", new Dictionary<string, string>(){{ @"URL", action }});

            errorHandler.LogInfo(this, @"navigation key: " + action);

            // A context stored by LaunchUrl replaces the parsed arguments for exactly one
            // navigation.
            if (DestinationNavigationContext != null)
            {
                navigationService.NavigateTo(GetDestinationPath(action), DestinationNavigationContext);
                DestinationNavigationContext = null; // Clear the context after we use it once
            }
            else
            {
                navigationService.NavigateTo(GetDestinationPath(action), filterArguments);
            }
        }

        /// <summary>
        /// Remove the specified substring from the specified string
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="search">Search.</param>
        protected static string Remove(string source, string search, StringComparison comparison)
        {
            // An empty source or search string, or a search string that is not found, returns
            // source unchanged.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(search))
            {
                return source;
            }

            var paramIndex = source.IndexOf(search, comparison);

            if (paramIndex < 0)
            {
                return source;
            }

            // Only the first occurrence is removed, and it is found with the given comparison.
            return source.Remove(paramIndex, search.Length);
        }

        private string GetDestinationPath(string navkey)
        {
            string result = string.Empty;

            // A null key starts from the root page key. The lookups below then use the bare
            // namespace, and only a type found there would replace that key.
            if (navkey == null)
            {
                result = navigationService.GetKey<RootPageViewModel>();
            }

            // Assembly-qualified names make Type.GetType look in the LANBEREX.IDM.Mobile assembly.
            // A key that matches neither namespace, and is not null, gives an empty string.
            if (Type.GetType("LANBEREX.IDM.Mobile.ViewModel." + navkey + ", LANBEREX.IDM.Mobile") != null)
            {
                result = "LANBEREX.IDM.Mobile.ViewModel." + navkey;
            }

            // Checked after the first lookup, so a name that exists in both namespaces resolves to
            // the Goals type.
            if (Type.GetType("LANBEREX.IDM.Mobile.ViewModel.Goals." + navkey + ", LANBEREX.IDM.Mobile") != null)
            {
                result = "LANBEREX.IDM.Mobile.ViewModel.Goals." + navkey;
            }

            errorHandler.LogInfo(this, $"Navigating to: {result}");
            return result;
        }
    }
}
