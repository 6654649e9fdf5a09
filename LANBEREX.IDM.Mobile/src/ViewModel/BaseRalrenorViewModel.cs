using System;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// An abstract base type for screens not managed in the Bright shell context pages
    /// </summary>
    public abstract class BaseRalrenorViewModel : BaseDashboardViewModel
    {
        /// <summary>
        /// Every Bright screen keeps the Bright home tab selected.
        /// </summary>
        public override Type ActiveBottomTab => typeof(RalrenorHomeViewModel);

        /// <summary>
        /// Tracks the bright event.
        /// </summary>
        /// <param name="analyticsEvent">Analytics event.</param>
        /// <param name="details">Details.</param>
        protected void TrackRalrenorEvent(string analyticsEvent, Dictionary<string, string> details = null)
        {
            // Analytics failures are logged as warnings and never surface to the screen.
            try
            {
                analyticsService.TrackEventInBackground(analyticsEvent, details);
            }
            catch (Exception ex)
            {
                errorHandler.LogWarning(this, "Failure to track analytics event", ex);
            }
        }
    }
}
