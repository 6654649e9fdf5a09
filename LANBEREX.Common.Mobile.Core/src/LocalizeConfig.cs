using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core
{
    /// <summary>
    /// Localization methods associate with a given instance of the localize, which is tied
    /// in with persistence.  The base implementation is simply a class that some one must utilize
    /// with the business logic around it, and the general idea is that the app professes a 
    /// preference hierarchy for displaying the localized content.
    /// </summary>
    public class LocalizeConfig
    {
        /// <summary>
        /// a sorted list, based on priority, of descending priority list of cultures to attempt
        /// </summary>
        /// <value>The preferences list.</value>
        public List<string> PreferencesList { get; set; }

        /// <summary>
        /// This is the selected culture hte user and the app intentionally selected from the basic
        /// lsit of cultures avallable to it.
        /// </summary>
        public string CurrentCultureName { get; set; }
    }
}
