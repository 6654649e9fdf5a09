/*
 * Collects named string constants that other code refers to by name instead of by literal.
 * Renaming a constant leaves its value intact, while editing a value changes what every user of
 * that constant compares against.
 */
namespace LANBEREX.Docstore.Content
{
    public class ReferenceLookupId
    {
        /// <summary>
        /// Most values equal their constant's name, but not all. GreetingString drops the suffix
        /// and NoDataString holds a phrase with a space. ContentLibraryText, BdCategoryText and
        /// RecipesCategoryText hold lower-case-first values without the Text suffix.
        /// OnboardingPopUpText's value ends in Txt.
        /// </summary>
        public const string GreetingString = "Greeting";
        public const string NoDataString = "Start Logging";
        public const string DataVisualizationEmptyStateTitle = "DataVisualizationEmptyStateTitle";
        public const string NoDataRecordedHeaderText = "NoDataRecordedHeaderText";
        public const string NoDataRecordedBodyText = "NoDataRecordedBodyText";
        public const string DataVisPdrText1 = "DataVisPdrText1";
        public const string DataVisPdrText2 = "DataVisPdrText2";
        public const string DashboardWithDataText = "DashboardWithDataText";
        public const string DataVisualizationNoDataPt2 = "DataVisualizationNoDataPt2";
        public const string DataVisEmptyButtonText = "DataVisEmptyButtonText";
        public const string DataVisualizationConnectBtn = "DataVisualizationConnectBtn";
        public const string TermsAlertBody = "TermsAlertBody";
        public const string PrivacyAlertBody = "PrivacyAlertBody";
        public const string LegalHeader = "LegalHeader";
        public const string TermsHeader = "TermsHeader";
        public const string PrivacyNoticeHeader = "PrivacyNoticeHeader";
        public const string ViewUpdatedDocument = "ViewUpdatedDocument";
        public const string ViewUpdatedPrivacy = "ViewUpdatedPrivacy";
        public const string ViewUpdatedTerms = "ViewUpdatedTerms";
        public const string DataVisPdrButtonText = "DataVisPdrButtonText";
        public const string ContentLibraryText = "contentLibrary";
        /// <summary>
        /// This value matches the bdCategory key that QnA reads and serializes.
        /// </summary>
        public const string BdCategoryText = "bdCategory";
        public const string RecipesCategoryText = "recipeCategory";
        public const string OnboardingPopUpText = "OnboardingPopUpTxt";
    }
}
