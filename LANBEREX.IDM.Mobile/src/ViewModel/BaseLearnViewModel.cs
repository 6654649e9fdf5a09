/*
 * Base for screens in the Learn dashboard section: it reports LearnHomeViewModel as the active
 * bottom tab and otherwise keeps the dashboard base's navigation behaviour.
 */
using System;
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public abstract class BaseLearnViewModel : BaseDashboardViewModel
    {
        #region ShellAppearingAware Implementation

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
        }

        #endregion

        #region Bottom Tabs

        public override Type ActiveBottomTab => typeof(LearnHomeViewModel);

        #endregion
    }
}
