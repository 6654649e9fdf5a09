/*
 * Defines the string tags that categorize content, plus lists of tags that callers check
 * membership against. Constants named ContentType... are stored content types;
 * VirtualContentType... constants name further categories, and one of them, announcement, has the
 * same value as a ContentType constant. The two Is... methods compare a tag exactly, with case,
 * against fixed sets. Each list property builds a new list on every read, and AllAppContentTypes
 * depends on that when it appends to one of them.
 */
namespace LANBEREX.Docstore.Content
{
    /**
    * Used to categorize content
    */
    public class ContentTypes
    {
        public const string ContentTypeRaw                      = "contentful";
        public const string ContentTypeActivity                 = "activity";
        public const string ContentTypeRecipe                   = "recipe";
        public const string ContentTypeLifestyle                = "healthyLiving";
        public const string ContentTypeTutorial                 = "tutorial";
        public const string ContentTypeTutorialCard             = "tutorialCard";
        public const string ContentTypeVideo                    = "video";
        public const string ContentTypeArticle                  = "article";
        public const string ContentTypeArticleSection           = "articleSection";
        public const string ContentTypeArticleSectionBlockQuote = "articleSectionBlockQuote";
        public const string ContentTypeArticleSectionExpandable = "articleSectionExpandable";
        public const string ContentTypeWelcomeTip               = "welcomeTip";
        public const string ContentTypeTip                      = "tip";
        public const string ContentTypeAnnouncement             = "announcement";
        public const string ContentTypeInsight                  = "insights";
        public const string ContentTypeMedicalInsight           = "medicalinsight";
        public const string ContentTypeNonMedicalInsight        = "nonMedicalInsight";
        public const string ContentTypeFollowUp                 = "followUp";
        public const string ContentTypeRule                     = "rule";
        public const string ContentTypeContentTag               = "contentTag";
        public const string ContentTypeUser                     = "user";
        public const string ContentTypeExtension                = "extension";
        public const string ContentTypeDialog                   = "dialog";
        public const string ContentTypeDynamicUserChoice        = "dynamicUserChoice";
        public const string ContentTypeWorkflow                 = "workflow";
        public const string ContentTypeTopicPlan                = "topicPlan";
        public const string ContentTypeContentTypeInfo          = "contentTypeInfo";
        public const string ContentTypeEntity                   = "entity";
        public const string ContentTypeIntent                   = "intent";
        public const string ContentTypeFhir                     = "fhir";
        public const string ContentTypeLegalDocument            = "legaldoc";
        public const string ContentTypeTopicPlanGroup           = "topicPlanGroup";
        public const string ContentTypeGoal                     = "goal";
        public const string ContentTypeMaster                   = "contentMaster";
        public const string ContentTypeStarter                  = "starter";
        public const string ContentTypeRendered                 = "rendered";
        public const string ContentTypeReferenceLookup          = "referenceLookup";
        public const string ContentTypeContentPack              = "contentPack";
        public const string ContentTypeProgramTopic             = "programTopic";
        public const string ContentTypeQnA                      = "qna";
        public const string ContentTypeContentWrapper           = "contentWrapper";
        public const string ContentTypeDialogHeader             = "dialogHeader";
        /// <summary>
        /// Virtual tags start here. Some look like stored tags but differ from them, such as
        /// "insight" versus "insights" and "recipe-followup" versus "recipe", so code that compares
        /// tags must use the exact constant.
        /// </summary>
        public const string VirtualContentTypeGuide              = "guide";
        public const string VirtualContentTypeQuiz               = "quiz";
        public const string VirtualContentTypeOnBoarding         = "onboarding";
        public const string VirtualContentTypeTip                = "tip-workflow";
        public const string VirtualContentTypeInsight            = "insight";
        public const string VirtualContentTypeSubOnboarding      = "subonboarding";
        public const string VirtualContentTypeRecipe             = "recipe-followup";
        public const string VirtualContentTypeActivity           = "activity-followup";
        public const string VirtualContentTypeAmaFlow            = "ama-flow";
        /// <summary>
        /// Same value as ContentTypeAnnouncement, so a plain string comparison cannot tell the two
        /// apart.
        /// </summary>
        public const string VirtualContentTypeAnnouncement       = "announcement";
        public const string VirtualContentTypeBasics              = "basics";
        public const string VirtualContentTypeEmotionalHealth     = "emotional-health";
        public const string VirtualContentTypeExerciseAndActivity = "exercise-activity";
        public const string VirtualContentTypeFoodAndNutrition    = "food-nutrition";
        public const string VirtualContentTypeInjectionTechnique  = "injection-technique";
        public const string VirtualContentTypeInsulinTherapy      = "insulin-therapy";
        public const string VirtualContentTypeInsurance           = "insurance";
        public const string VirtualContentTypeMonitoring          = "monitoring";
        public const string VirtualContentTypeNonInsulinTherapy   = "non-insulin-therapy";
        public const string VirtualContentTypePumpTherapy         = "pump-therapy";
        public const string VirtualContentTypeRiskReduction       = "risk-reduction";

        /// <summary>
        /// Same value as VirtualContentTypeQuiz, so AllAppContentTypes would contain "quiz"
        /// whichever of the two it used.
        /// </summary>
        [System.Obsolete]
        public const string Quiz   = "quiz";
        
        /// <summary>
        /// Returns true only for recipe, tutorial and video, and false for null or empty input.
        /// </summary>
        public static bool IsLegacyContentModule(string contentType)
        {
            if (string.IsNullOrEmpty(contentType))
            {
                return false;
            }

            // string.Equals here is ordinal and case-sensitive, so "Recipe" or "recipe " returns
            // false.
            if (contentType.Equals(ContentTypeRecipe) || contentType.Equals(ContentTypeTutorial) || contentType.Equals(ContentTypeVideo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for the 11 virtual topic tags from basics through risk-reduction, and false
        /// for null, empty or any other tag.
        /// </summary>
        public static bool IsArticleContentModule(string contentType)
        {
            if (string.IsNullOrEmpty(contentType))
            {
                return false;
            }

            if (contentType.Equals(ContentTypes.VirtualContentTypeBasics) || 
                contentType.Equals(ContentTypes.VirtualContentTypeEmotionalHealth) || 
                contentType.Equals(ContentTypes.VirtualContentTypeExerciseAndActivity) || 
                contentType.Equals(ContentTypes.VirtualContentTypeFoodAndNutrition) || 
                contentType.Equals(ContentTypes.VirtualContentTypeInjectionTechnique) || 
                contentType.Equals(ContentTypes.VirtualContentTypeInsulinTherapy) || 
                contentType.Equals(ContentTypes.VirtualContentTypeInsurance) || 
                contentType.Equals(ContentTypes.VirtualContentTypeMonitoring) || 
                contentType.Equals(ContentTypes.VirtualContentTypeNonInsulinTherapy) || 
                contentType.Equals(ContentTypes.VirtualContentTypePumpTherapy) || 
                contentType.Equals(ContentTypes.VirtualContentTypeRiskReduction)) 
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// Expression-bodied, so every read returns a new list of these 6 tags. Changing one result
        /// does not affect later reads.
        /// </summary>
        public static System.Collections.Generic.List<string> IceContentTypes =>
            new System.Collections.Generic.List<string> { ContentTypeAnnouncement, ContentTypeFollowUp, ContentTypeInsight, ContentTypeNonMedicalInsight, ContentTypeTip, ContentTypeWelcomeTip };

        /// <summary>
        /// Holds 17 tags: all 11 article-module tags, the 3 legacy-module tags, and activity, guide
        /// and healthyLiving.
        /// </summary>
        public static System.Collections.Generic.List<string> GalleryContentTypes => 
            new System.Collections.Generic.List<string> { ContentTypeActivity, VirtualContentTypeBasics, VirtualContentTypeEmotionalHealth, 
                VirtualContentTypeExerciseAndActivity, VirtualContentTypeFoodAndNutrition, VirtualContentTypeGuide, ContentTypeLifestyle, 
                VirtualContentTypeInjectionTechnique, VirtualContentTypeInsulinTherapy, VirtualContentTypeInsurance, VirtualContentTypeMonitoring, 
                VirtualContentTypeNonInsulinTherapy, VirtualContentTypePumpTherapy, ContentTypeRecipe, VirtualContentTypeRiskReduction, ContentTypeTutorial, 
                ContentTypeVideo};

        public static System.Collections.Generic.List<string> StarterContentTypes => 
            new System.Collections.Generic.List<string> { VirtualContentTypeSubOnboarding, VirtualContentTypeInsight };

        /// <summary>
        /// Combines 6 Ice, 17 Gallery, 2 Starter and 4 extra tags into 29 entries. None of them
        /// repeat, because "insight" and "insights" are different strings.
        /// </summary>
        public static System.Collections.Generic.List<string> AllAppContentTypes
        {
            get
            {
                // This is a new copy from IceContentTypes, so the AddRange calls below extend only
                // this result and never the Ice list that other callers get.
                var types = IceContentTypes;
                types.AddRange(GalleryContentTypes);
                types.AddRange(StarterContentTypes);
                // "report" has no constant of its own and appears only in this list.
                types.AddRange(new System.Collections.Generic.List<string> { VirtualContentTypeOnBoarding, Quiz, ContentTypeGoal, "report"
                });

                return types;
            }
        }

    }
}
