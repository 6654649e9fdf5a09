/*
 * Gathers fixed content ids as public string constants in groups labelled Workflows, Recipe
 * Followup, Matching Ids, Content Workflows, Curriculum, FAQ articleIDs, Logging Associated
 * Content and DiGA. The class holds nothing but constants. The values are opaque literals, not
 * derived from anything, so each must match its stored content id exactly. MedicalInsight, for
 * one, assigns two of them straight into WorkflowContentId.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    public class ReservedContentIds
    {

        public const string AnnouncementDialog = "7hhoMc7djUsM6cs8Mwcky8";
        public const string AnnouncementTutorial = "2eTfI71KOcb9Tdc0VaAyST";
        public const string Onboarding = "1IWcVSc6PDluGsT4W5rzMY";

        // Workflows
        public const string InsightOneBGHigh = "Z3WbRWKjkcAkwAWMMq42O";
        /// <summary>
        /// Holds the same value as WorkflowFollowup1Bg, so the two constants are interchangeable by
        /// value. Changing one without the other makes them diverge.
        /// </summary>
        public const string InsightOneBGHighFollowUp = "2ZEAsjbPUAIGKoQwESq8EA";
        public const string InsightThreeBGHigh = "5oelge40nKWqa0AE6wgQ2i";

        // Recipe Followup
        public const string RecipeFollowup = "4pPQxttzqMA2oiom24EGyK";

        public const string ReviewRalrenor = "36h9a1XzC0SgEy22s4gYwu";
        public const string TermsAndConditions = "2oHMBY3Yegmec8mO6saAS4";
        public const string PrivacyPolicy = "3WlMDTfJ4Am4804wEQwAM";

        public const string UserManual = "6bdfIaKMsUMMbG9c4bMBRP";
        public const string CEMark = "7KXckGYRoi5OxL20tmzGA7";
        public const string MedicalDisclaimer = "4C18ZjX0QvSSKqY1MOCGeo";

        // Matching Ids
        public const string ChatDocSearchWorkflow = "2vgLoO1JdSe4s2Ya22c4AC";
        public const string ChatGlobalFallbackWorkflow = "3j1KqVcby0QMGsm0ciSYAs";   // This is returned when the engine can't decipher what the user means, or asks for what doesn't exist
                                                                                    // It is basically the not found or null.
        public const string ChatQnAFallback = "3NjITB5tJmOYwCWAkIIMKq";   // This is returned when the user asks for a QnA Search feature, but the closest thing returned is another feature.
        public const string ChatRecipeSearchWorkflow = "7NTHW5aPKM2MMOmsmkGcg";

        // Content Workflows
        public const string WorkflowFollowupRecipe = "knUH0R6ctGygIwgm2EmwU";
        public const string WorkflowFollowupActivity = "3gyNR8yWUwa8eUAc6awSEQ";
        public const string WorkflowFollowupTip = "X8c1iPxdsqcs4coKm0sq6";
        /// <summary>
        /// MedicalInsight assigns this as WorkflowContentId for rule id "I01".
        /// </summary>
        public const string WorkflowFollowup1Bg = "2ZEAsjbPUAIGKoQwESq8EA";
        /// <summary>
        /// MedicalInsight assigns this for rule id "I02".
        /// </summary>
        public const string WorkflowFollowup3Bg = "1kB6O8MPSgyMiEmCS8QeIq";

        public const string MyDataGraphTutorial = "2KPd6ph1LaSY2ewsogiuWU";
        public const string ChatBGLoggingDialog = "3Fz4jIUGys20MKkkmOyMUo";

        public const string ChatBGLoggingDateOutOfRange = "6IKmErOJwsiiIquqKm6Gs8";
        public const string ChatBGLoggingBGOutOfRange = "19N70k4GUI8m6Gs8YOgCOG";

        /// <summary>
        /// This value has a dotted form, unlike the single-token ids around it; keep its separators
        /// as written.
        /// </summary>
        public const string SettingsA1CQuestion = "qst..onboarding4..en";

        // Curriculum
        public const string Diabetes101Curriculumn = "5PwAKzDCtj77W0tpgFQauG";
        public const string InjectionSyringeCurriculum = "2j79tUjWQom4To38sSvV0k";
        public const string InjectionPenCurriculum = "5ymJUKVgOnVvlYE6U7p3gN";
        public const string BdAndMeCurriculum = "6r76RFm6o4VztKrLst60M7";
        public const string SalesCurriculum = "2MAt6L1oaYhogHAr5dzejw";
        public const string PlusOnePlaceholderCurriculum = "46GiwR9ubgCsj6uWXthqHj";

        

        // FAQ articleIDs
        public const string FaqArticleId_1 = "723P3fC0Rc5dwnawfXT2uX";
        public const string FaqArticleId_2 = "4rxhuK2gqxfZkCUn0CLbpd";
        public const string FaqArticleId_3 = "2MuEGo6qJEPf1TVxG9dH3O";
        public const string FaqArticleId_4 = "1eNH9u6Lo0T0SfGKakgDgg";
        

        // Logging Associated Content
        public const string FoodSwapDialog = "4kvA1ojWjQM1Eo7wzCTUeT";
        public const string GoalsAssessmentChoice1 = "1VAM3iaYudDzuRcQa0JIvN";
        public const string GoalsAssessmentChoice2 = "3HjlBCO7NFYTNO7Ghe6xWA";
        public const string GoalsAssessmentChoice3 = "1Vv3PzC0EOsAS6bsLQ8Qdy";
        public const string GoalsAssessmentChoice4 = "15H6R0Jpn44So1RWLzMayi";
        public const string GoalsAssessmentChoice5 = "3EwkLICVJwUKJR1ESJOWUv";

        /// <summary>
        /// Although named as a tag, this sits with the content ids and has the same token form.
        /// </summary>
        public const string AllGoalsTag= "4B8pHeeenxCURuUKBwl2XR";
        public const string GoalAssementComplete = "35uXu1zy1lotnoIqD3UtXC";
        public const string GoalContent = "4p7n3LLYDuX9SKDVdJkm6K";
        public const string StarterPromo = "5XoKM7Yt1Fkdl7HdaldH64";

        public const string SiteRotationTutorial = "1NcvSe3a3ykma2K22U8GCA";
        public const string WhatsNewLogging = "5lVpRe2oaBQiG0sVeXPbbc";

        public const string MealSetJapan = "4WeqQRGQqEmQca1dHlCHOW";
        
        //DiGA 
        public const string DiGAProgramId = "1PthmTVfDOwaG2WcVI5tV9";
        public const string DiGAProgramStarterPromo = "1Foybkis2Rx4QHCEqmJB8z";

        public const string FaqsContentMasterId = "2EFJNP09nLhJmp8AltcobR";

        /// <summary>
        /// These two are different values from TermsAndConditions and PrivacyPolicy above, so the
        /// article-doc ids and the legal ids cannot be swapped.
        /// </summary>
        public const string TnCArticleDocID = "4lbSm5wmGFbXy8cGglJlbR";
        public const string PrivacyArticeDocID = "4fvoVFEnPffdH7KEHvUAP2";
    }

}
