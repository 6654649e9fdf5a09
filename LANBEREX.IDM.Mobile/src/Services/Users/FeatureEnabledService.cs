/*
 * Decides whether individual app features are shown. Most answers come from boolean flags in the
 * app configuration read through ConfigBuilder, and some also depend on the tags on the current
 * user's profile document. Reminders, site rotation and PDR insight are on when their config flag
 * is set, or when three things hold: the user carries the "de_diga1_prg" tag, the configured tag
 * lists name that feature, and IsProgramActive confirms the program. Site rotation also turns on
 * for either premium tag. The profile is fetched from the located IIdmUserProfileService on each
 * check and configuration is read anew on every call, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public class FeatureEnabledService : ServiceBase, IFeatureEnabledService
    {
        /// <summary>
        /// Supplies first-view timestamps and added-content checks for the program methods; set
        /// once by the constructor.
        /// </summary>
        protected readonly IContentSelectorService contentSelectorService;
        /// <summary>
        /// Feature names enabled for the DiGA program, parsed from the JSON config key on every
        /// access; null when the key is absent.
        /// </summary>
        private List<string> DiGAPrg1 => ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("de-diga1-program-tags", null);
        /// <summary>
        /// Tag list that must contain "de_diga1_prg" before any DiGA feature name counts; likewise
        /// re-read on every access and null when absent.
        /// </summary>
        private List<string> PremiumFeatureTags => ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("premium-feature-tag", null);

        public FeatureEnabledService(IContentSelectorService contentSelectorService)
        {
            this.contentSelectorService = contentSelectorService;
        }

        /// <summary>
        /// Gives on its own the same answer that the feature checks below compute as isDiGAUser.
        /// </summary>
        public bool IsUserInDiGAProgram()
        {
            return IsProgramActive("de_diga1_prg",
                        ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));
        }

        public bool IsSiteRotationEnabled()
        {
            var userInfo = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

            bool isSiteRotationAlwaysEnabled = false;
            bool isSiteRotationTagAvailable = false;
            bool isSitePremiumSiteRotationAvailable = false;
            bool isDiGAUser =false;

            // Either spelling of the premium tag on the profile is enough.
            isSitePremiumSiteRotationAvailable = CheckUserTags("premium_site_rotation", "premium_site_rotationSR");

            isSiteRotationAlwaysEnabled = ConfigBuilder.GetAppConfiguration().GetBool("site-rotation-enabled", false);

            bool isUserInDiGAPrg = CheckUserTags("de_diga1_prg");

            isSiteRotationTagAvailable = IsFeatureEnabledinDiGAPrg("siteRotation");

            isDiGAUser =  IsProgramActive("de_diga1_prg",
                        ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));

            // The DiGA route needs all three conditions, so a user tagged "de_diga1_prg" with
            // "siteRotation" listed in config still gets false here if IsProgramActive returns
            // false.
            bool isProgram = isUserInDiGAPrg && isSiteRotationTagAvailable && isDiGAUser;

            // Any one route suffices: the global flag, a premium tag, or the full DiGA
            // combination.
            if (isSiteRotationAlwaysEnabled || isSitePremiumSiteRotationAvailable || isProgram)
            {
                return true;
            }
            return false;
        }

        public bool IsReminderEnabled()
        {
            bool isReminderEnable = false;
            bool isReminterTagAvailable = false;
            bool isDiGAUser = false;

            isReminderEnable = ConfigBuilder.GetAppConfiguration().GetBool("reminders-enabled", false);

            bool isUserInDiGAPrg = CheckUserTags("de_diga1_prg");

            isReminterTagAvailable = IsFeatureEnabledinDiGAPrg("reminders");

            isDiGAUser = IsProgramActive("de_diga1_prg",
                        ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));

            // Same shape as IsSiteRotationEnabled but with no premium route: either the
            // "reminders-enabled" flag or all three DiGA conditions.
            bool isProgram = isUserInDiGAPrg && isReminterTagAvailable && isDiGAUser;

            if (isReminderEnable || isProgram)
            {
                return true;
            }
            return false;
        }

        public bool IsPDRInsightAvailable()
        {
            bool isPDRInsightEnable = false;
            bool isPDRInsightTagAvailable = false;
            bool isDiGAUser = false;

            isPDRInsightEnable = ConfigBuilder.GetAppConfiguration().GetBool("pdr-insight-enabled", false);

            bool isUserInDiGAPrg = CheckUserTags("de_diga1_prg");

            isPDRInsightTagAvailable = IsFeatureEnabledinDiGAPrg("pdrIns");

            isDiGAUser = IsProgramActive("de_diga1_prg",
                        ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));

            // Same rule, using the "pdrIns" feature name and the "pdr-insight-enabled" flag.
            bool isProgram = isUserInDiGAPrg && isPDRInsightTagAvailable && isDiGAUser;

            if (isPDRInsightEnable || isProgram)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any given tag equals one of the profile's tag values. With no
        /// profile, no tag list or no arguments the result is false. Matching is exact and
        /// case-sensitive, because List.Contains compares strings by value.
        /// </summary>
        private bool CheckUserTags(params string[] programTag)
        {
            var userInfo = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

            if (userInfo?.Tags == null)
                return false;

            // Only tag values are compared; tag types play no part here.
            List<String> allUserTags = new();

            foreach (var userTag in userInfo.Tags)
            {
                allUserTags.Add(userTag.Value);
            }

            foreach (var ctag in programTag)
            {
                if (allUserTags.Contains(ctag))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides program membership from profile tag values alone.
        /// </summary>
        public bool IsProgramActive(string programTag, string programContentId)
        {

            // The DiGA tag returns false at once without reading the profile; every other tag is
            // looked up among the profile's tag values.
            if (programTag == "de_diga1_prg")
                return false;
            else 
            {
                var userInfo = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

                if (userInfo?.Tags == null)
                    return false;

                List<String> allUserTags = new();

                foreach (var userTag in userInfo.Tags)
                {
                    allUserTags.Add(userTag.Value);
                }

                if (allUserTags.Contains(programTag))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True if the user already carries the completion tag. Otherwise the program counts as
        /// over once the prescription period has passed since the user first viewed the program
        /// content item. A missing profile or tag list gives false before the content check is
        /// reached.
        /// </summary>
        public bool IsProgramCompleteOrOver(string programCompleteTag, string programContentId)
        {
            var userInfo = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

            if (userInfo?.Tags == null)
                return false;

            List<String> allUserTags = new();
            foreach (var userTag in userInfo.Tags)
            {
                allUserTags.Add(userTag.Value);
            }

            if (allUserTags.Contains(programCompleteTag))
            {
                return true;
            }

            // The item built from this content id is the one whose first view marks program
            // activation.
            var programActiveReadItem = new ContentItem(programContentId);

            var timeProgramActivated = contentSelectorService.FirstViewedTimestamp(programActiveReadItem);

            // A never-viewed item means the program was never activated, so it cannot be over.
            if (timeProgramActivated==null)
            { return false; }
            
            // Example: first viewed on day 1 with "diga-prescription-period" set to 90 gives true
            // from day 91 at the same time of day. With the key missing the period is 0, so any
            // viewed program counts as over immediately.
            return TimeProvider.CurrentDateTime >= timeProgramActivated.Value.AddDays(ConfigBuilder.GetAppConfiguration().GetInt("diga-prescription-period", 0));
        }

        /// <summary>
        /// Checks the specific feature type in the app config. Sample: siteRotation, reminders, pdrIns
        /// </summary>
        private bool IsFeatureEnabledinDiGAPrg(string featureType)
        {
            // Both lists must exist, the premium list must name the DiGA tag, and the DiGA list
            // must name the feature, e.g. "reminders".
            return PremiumFeatureTags != null &&
                   PremiumFeatureTags.Contains("de_diga1_prg") &&
                   DiGAPrg1 != null &&
                   DiGAPrg1.Contains(featureType);
        }

        /// <summary>
        /// Checks the feature flag in the app config.
        /// </summary>
        private bool IsFeatureEnabled(string featureType)
        {
            return ConfigBuilder.GetAppConfiguration().GetBool(featureType, false);
        }

        public bool IsCEMarkEnabled()
        {
            bool isCEMark = false;
            bool isCEMarkEnable = ConfigBuilder.GetAppConfiguration().GetBool("ce-mark-enabled", false);

            // DiGA program activity can turn the CE mark on independently of the config flag.
            isCEMark = IsProgramActive("de_diga1_prg",
                        ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null));

            if (isCEMarkEnable || isCEMark)
            {
                return true;
            }
            return false;
        }

        public bool IsImprintEnabled()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("IsImprintEnabled", false);
        }

        public bool IsContributorsEnabled()
        {
            // Any non-empty contributors content id enables the feature; a null or empty value
            // leaves it off.
            if (!string.IsNullOrEmpty(ConfigBuilder.GetAppConfiguration().GetString("contributors-content-id", null)))
            {
                return true;
            }
            return false;
        }

        public bool IsCSVReportAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("IsCSVEnabled", false);
        }

        public bool IsReccomendedForYouAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("recommended-for-you-enabled", false);
        }

        public bool IsScanQRAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("profile-qr-scan-enabled", false);
        }

        public bool IsDevicesAndAppsAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("devices-apps-enabled", false);
        }

        public bool IsDataDeletionAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("delete-account-enabled", false);
        }

        public bool IsGoogleFitEnabled()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("google-fit-enabled", false);
        }

        public bool IsAppleHealthKitEnabled()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("apple-health-kit-enabled", false);
        }

        public bool IsFAQAvailable()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("faq-enabled", false);
        }

        public bool IsEmailPreferenceEnabled()
        {
            return ConfigBuilder.GetAppConfiguration().GetBool("email-preference-enabled", false);
        }

        /// <summary>
        /// True only when the content selector reports the id as already added and the profile has
        /// at least one tag whose Type is "programtopic"; that tag is not matched against
        /// contentId.
        /// </summary>
        public async Task<bool> IsProgramTopicActive(string contentId)
        {
            bool res = false;

            bool isContentAdded = await contentSelectorService.IsContentIdAlreadyAdded(contentId);
            // The profile is read only when the content was added; otherwise the result is false
            // without looking at tags.
            if (isContentAdded)
            {

                var userInfo = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();
                if (userInfo == null || userInfo.Tags == null)
                { }
                else
                {
                    foreach (var userTag in userInfo.Tags)
                    {
                        // Type comparison is exact and case-sensitive, and tags with a null Type
                        // are skipped.
                        if (userTag.Type != null && userTag.Type.Equals("programtopic"))
                        {
                            res = true;
                        }
                    }
                }
            }

            return isContentAdded && res;
        }
    }
}
