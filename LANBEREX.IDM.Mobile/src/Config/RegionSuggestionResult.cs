/*
 * Pairs a suggested region with a status saying whether the lookup succeeded, failed, got no
 * response or found no match.
 */
namespace LANBEREX.IDM.Mobile.Config
{
    public class RegionSuggestionResult
    {
        public enum RegionSuggestionStatus
        {
            Success,
            Failure,
            NoResponse,
            NoMatchFound
        }

        public RegionSuggestionStatus Status { get; set; }

        public RegionSelection Suggestion { get; set; }

        /// <summary>
        /// Both values are stored as given.
        /// </summary>
        public RegionSuggestionResult(RegionSelection suggest, RegionSuggestionStatus status)
        {
            Suggestion = suggest;
            Status = status;
        }
    }
}
