/*
 * Pairs a TutorialQuery with a ShouldExitToPreviousScreen flag, and has no logic.
 */
using LANBEREX.IDM.Mobile.Queries.Content;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadTutorialMessage
    {
        public TutorialQuery Query { get; set; }

        public bool ShouldExitToPreviousScreen { get; set; }
    }
}
