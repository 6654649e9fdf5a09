/*
 * Defines fixed tag strings as public constants: three program tags sharing one prefix, three
 * site-rotation tags, and two tags whose values end in _shun_me.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    public class ReservedContentTags
    {
        public const string DiGA1ProgramTag = "de_diga1_prg";
        public const string DiGA1ProgramCompleteTag = "de_diga1_complete";
        public const string DiGA1ProgramTopicBaseTag = "de_diga1_topic";

        public const string PremiumSiteRotationTag = "premium_site_rotation";
        public const string NonPremiumSiteRotationTag = "non_premium_site_rotation";
        /// <summary>
        /// Differs from PremiumSiteRotationTag only by the trailing SR, so a prefix match on the
        /// premium tag would also hit this one.
        /// </summary>
        public const string PremiumSiteRotationSRTag = "premium_site_rotationSR";
        
        public const string RecommenderShunMe = "recommender_shun_me";
        public const string CategoryShunMe = "category_shun_me";
    }
}
