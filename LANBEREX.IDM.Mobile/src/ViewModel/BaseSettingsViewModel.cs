/*
 * Base for screens in the Settings dashboard section; its only behaviour is reporting
 * SettingsHomeViewModel as the active bottom tab.
 */
using System;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public abstract class BaseSettingsViewModel : BaseDashboardViewModel
    {
        #region Bottom Tabs

        public override Type ActiveBottomTab => typeof(SettingsHomeViewModel);

        #endregion
    }
}
