/*
 * Goal screens derive from this class, which adds no state of its own. It forwards navigation to
 * the dashboard base and names GoalsHomeViewModel as the active tab, so a subclass only supplies
 * its own data loading.
 */
using System;
using LANBEREX.Docstore.Content;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
	/// <summary>
	/// Common base for goal screens, so they all highlight the Goals home tab in the bottom bar.
	/// </summary>
	public abstract class BaseGoalsViewModel : BaseDashboardViewModel
    {
        public BaseGoalsViewModel()
        {
        }

        public override void OnNavigationStarted(object parameters)
        {
            // The history and info screens call this base first, so the dashboard's navigation
            // handling runs before they load their parameters.
            base.OnNavigationStarted(parameters);

        }

        public override Type ActiveBottomTab => typeof(GoalsHomeViewModel);
    }
}
