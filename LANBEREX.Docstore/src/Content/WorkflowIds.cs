/*
 * Holds workflow constants in two forms: integer workflow ids, which documents such as WelcomeTip
 * assign to WorkflowId, and string content ids. The class has no members other than these
 * constants.
 */
using System;

namespace LANBEREX.Docstore.Content
{
    public class WorkflowIds
    {
        public const int FollowupRecipe = 5;
        public const int FollowupActivity = 17;
        public const int FollowupTip = 18;
        public const int InsightTemplate1 = 19;
        public const int InsightTemplate2 = 20;

        // ContentIds from Contentful need to be updated (when changed)
        public const String WorkflowFollowupRecipe = "knUH0R6ctGygIwgm2EmwU";
        public const String WorkflowFollowupActivity = "3gyNR8yWUwa8eUAc6awSEQ";
        public const String WorkflowFollowupTip = "X8c1iPxdsqcs4coKm0sq6";
        public const String WorkflowFollowup1Bg = "2ZEAsjbPUAIGKoQwESq8EA";
        public const String WorkflowFollowup3Bg = "1kB6O8MPSgyMiEmCS8QeIq";
    }
}
