/*
 * Declares feature and program checks. Most are synchronous bool flags for single features, and
 * IsProgramTopicActive is the only asynchronous one.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public interface IFeatureEnabledService
    {
        bool IsSiteRotationEnabled();
        bool IsReminderEnabled();
        /// <summary>
        /// These two checks take a tag name together with a program content id.
        /// </summary>
        bool IsProgramActive(string programTag, string programContentId);
        bool IsProgramCompleteOrOver(string programCompleteTag, string programContentId);
        bool IsUserInDiGAProgram();
        bool IsCEMarkEnabled();
        bool IsCSVReportAvailable();
        bool IsPDRInsightAvailable();
        bool IsContributorsEnabled();
        Task<bool> IsProgramTopicActive(string contentId);
        bool IsImprintEnabled();
        bool IsReccomendedForYouAvailable();

        bool IsScanQRAvailable();
        bool IsDevicesAndAppsAvailable();
        bool IsDataDeletionAvailable();
        bool IsGoogleFitEnabled();
        bool IsAppleHealthKitEnabled();
        bool IsFAQAvailable();
        bool IsEmailPreferenceEnabled();
    }
}
