/*
 * Code-behind for the dashboard home page: the constructor sets up the layout, floating button,
 * bottom navigation and safe-area inset, then fills the recent-injection shortcut from the view
 * model. OnAppearing and OnDisappearing register and unregister a MigrationMessage handler, so
 * migration updates reach UpdateMigrationProgress only while the page is shown, and that handler
 * passes the view model's cleanup status to the progress view. RenderPromoStarter builds one
 * tappable tile for each promo entry.
 */
using LANBEREX.IDM.Mobile.Messages;
using System.ComponentModel;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using LANBEREX.IDM.Mobile.ViewModel;
using System.Collections.Generic;
using Pelnoro.Components.Content;
using System.Linq;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace Pelnoro.Pages
{
    /// <summary>
    /// DasboardHome Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardHome : BDContentPage<DashboardHomeViewModel>
    {
        /// <summary>
        /// Initialize the DashBoard Home page
        /// </summary>
        public DashboardHome() : this(false, Color.White, false)
        {
            ContainerView = this.dashboardLayout;
            DisplayFloatingButton();
            ShowBottomNav = true;
            // The safe-area inset is applied only while the sub-onboarding tray is hidden.
            UseSafeAreaInset = !this.SubOnboardingTray.IsVisible;
            // This is called only here, so the shortcut shows the view model's data as it stood
            // when the page was built.
            RenderInjectionTrackingShortcut();
        }

        /// <summary>
        /// Called when this page is currently appearing on the UI.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.IsFromDashboard = true;
            ViewModel.CanvasBackgroundColor = (Color)App.Current.Resources["PgBackgroundColor"];
            //Registering the SiteRotationSelector with the View Model to update site rotation
            SiteRotationSelector.RegisterViewModel(ViewModel);
            // This pairs with the Unregister in OnDisappearing, so messages are handled only
            // between appearing and disappearing.
            IoCRegistry.Locate<IMessageQueue>().Register<MigrationMessage>(this, UpdateMigrationProgress);
        }

        /// <summary>
        /// Called when this page is no longer appearing on the UI.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IoCRegistry.Locate<IMessageQueue>().Unregister<MigrationMessage>(this);
        }

        /// <summary>
        /// Update Migration Progress
        /// </summary>
        /// <param name="message"></param>
        protected void UpdateMigrationProgress(MigrationMessage message)
        {
            // Status is pushed only while the view model reports no FHIR migration. The message's
            // own flag is passed on as the third argument.
            if(!ViewModel.IsFhirMigrationInProgress){
                this.BGCleanupInProgressView.UpdateStatus(ViewModel.BGStatus, ViewModel.MigrationStatusInPercentage, message.IsFhiMigrationInProgess);                
            }
        }

        protected void RenderPromoStarter()
        {
            // Returns on a null or empty promo list, so existing children are kept in that case.
            if (ViewModel.Promo == null || !(ViewModel?.Promo?.Count > 0))
            {
                return;
            }
            // Clearing first keeps repeated calls from piling up old tiles.
            TopTitleView.RemoveAllChildren();
            foreach (LANBEREX.Docstore.Content.Starter promo in ViewModel?.Promo)
            {
                PromoStarterTile promoStarterTile = new PromoStarterTile(false)
                {
                    PromoStarter = promo,
                    Padding = new Thickness(0,5),
                    AutomationId = "promoTitle",
                };
                // Tapping a tile runs its own view model's command, with that tile's promo as the
                // parameter.
                promoStarterTile.ClickedCommand = promoStarterTile.ViewModel.PromoStarterTappedCommand;
                promoStarterTile.ClickedParameter = promoStarterTile.PromoStarter;
                TopTitleView.Children = promoStarterTile;

            }
        }

        /// <summary>
        /// Compared against the lower-cased, space-separated site name built below.
        /// </summary>
        private string unspecifiedInjectionSite = "unspecified";

        private void RenderInjectionTrackingShortcut()
        {
            // Left padding of 12 is the default. It is reset to 0 only when a specific site is
            // shown.
            this.SiteRotationSelector.Padding = new Thickness(12, 0, 0, 0);
            if (ViewModel.RecentInsulinData != null)
            {
                // If no medication matches MedicationId, FirstOrDefault yields null and
                // the medication name is left empty.
                recentInsulinCount.Text = $"{ViewModel.RecentInsulinData?.Dosage?.Value} {AppResources.InsulinUnitsOfLbl} {ViewModel.Medications?.FirstOrDefault(x => x.Id.Equals(ViewModel.RecentInsulinData?.MedicationId))?.TranslateName()}";
                // A missing timestamp falls back to the default DateTime through
                // GetValueOrDefault.
                recentInsulinTime.Text = $"{BundleResourceManager.TranslateDate((ViewModel.RecentInsulinData.TimeStamp.GetValueOrDefault()))}, {BundleResourceManager.TranslateTime(ViewModel.RecentInsulinData.TimeStamp.GetValueOrDefault())}";
                // Puts a space before each capital letter and trims the leading one, e.g.
                // "LeftAbdomen" becomes "Left Abdomen" and "Unspecified" stays "Unspecified",
                // which then matches the lower-case check.
                string recentInsulinSite = string.Concat(ViewModel.RecentInsulinData?.Site.ToString().Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
                if (recentInsulinSite.ToLower() == unspecifiedInjectionSite)
                {
                    recentInsulinArea.Text = AppResources.UnspecifiedText;

                }
                else
                {
                    // The spaces are removed again to form the resource key, e.g.
                    // "SiteRotationLeftAbdomen", which is looked up in the current culture.
                    recentInsulinSite = AppResources.ResourceManager.GetString("SiteRotation" + recentInsulinSite.Replace(" ", ""), AppResources.Culture);
                    // Capitalizes the first letter, lower-cases the rest and drops colons, e.g.
                    // "LEFT ABDOMEN:" becomes "Left abdomen".
                    recentInsulinArea.Text = char.ToUpper(recentInsulinSite[0]) + recentInsulinSite.Substring(1).ToLower().Replace(":", string.Empty);
                    this.SiteRotationSelector.Padding = new Thickness(0);
                }
            }
        }
    }
}
