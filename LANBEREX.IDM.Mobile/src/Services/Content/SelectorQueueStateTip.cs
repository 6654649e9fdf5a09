/*
 * Queue state for engagement starters that adds one flag, recording whether the welcome has been
 * acknowledged, to the state kept by the base class.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Services.SystemService;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public class SelectorQueueStateTip : SelectorQueueState<EngagementStarter>
    {
        public bool HasWelcomeBeenAcknowledged { get; set; }

        public SelectorQueueStateTip() : base() { }
    }
}
