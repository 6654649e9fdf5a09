using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Engagement;
using Pelnoro.Pages;
using Pelnoro.Tests.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Pages
{
    [Collection("View models")]
    public class DashboardPageTests
    {
        /// <summary>
        /// A new user's Dashboard, with the content the sync server holds: the insight card's
        /// button opens the article it links to (an app link), and a card of the sub-onboarding
        /// tray opens its page.
        /// </summary>
        [Fact]
        public async Task TheInsightOpensItsArticleAndATrayCardItsPage()
        {
            await using var start = await SignedInWithTheSyncedContent();
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<DashboardHomeViewModel>(null));

            await AppStart.Until(() => start.CurrentPage is DashboardHome && start.Find<StackLayout>("DashboardInsight")?.IsVisible == true, 20);
            Assert.Equal("Know the signs of a low", await AppStart.OnMainLoop(() => start.Find<Label>("DashboardInsightTitle").Text));
            // The promo starter above it.
            await AppStart.Until(() => start.Find<Label>("promoTitleLabel")?.Text == "Try a goal this week");
            await MainLoop.Run(() => start.Find<Button>("DashboardInsightButton").SendClicked());
            await AppStart.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is LearnArticleDetails details
                && ((ArticleDetailsViewModel)details.BindingContext).Article?.Title == "Low blood glucose");
            // Once viewed, the insight is not shown again: the next poll shows another (a poll the
            // Dashboard began before the tap may still put it back until then).
            var insights = IoCRegistry.Locate<DashboardHomeViewModel>().InsightViewModel;
            for (var polls = 0; polls < 10 && await AppStart.OnMainLoop(() => start.Find<Label>("DashboardInsightTitle").Text) == "Know the signs of a low"; polls++)
                await MainLoop.Run(() => insights.PollInsights());
            Assert.NotEqual("Know the signs of a low", await AppStart.OnMainLoop(() => start.Find<Label>("DashboardInsightTitle").Text));
            await MainLoop.Run(() => PopupNavigation.Instance.PopAsync());

            var tray = IoCRegistry.Locate<SubOnboardingTrayViewModel>();
            await AppStart.Until(() => tray.ContainsItems);
            Assert.Equal(new[] { "Set a reminder", "Pick a goal" }, tray.Items.Select(s => s.Title));
            await MainLoop.Run(() => tray.OnLinkToEngagement.Execute(tray.Items[0].Id));
            await AppStart.Until(() => start.CurrentPage is NotificationsRemindersPage);
        }

        /// <summary>
        /// With site rotation on, the log popup offers the user's insulin as "Log and track".
        /// </summary>
        [Fact]
        public async Task TheLogPopupOffersLogAndTrackForTheUsersInsulin()
        {
            await using var start = await SignedInWithTheSyncedContent();
            await MainLoop.Run(async () =>
            {
                var insulin = (await IoCRegistry.Locate<IDoseLoggingService>().GetMedicationList()).First();
                await IoCRegistry.Locate<IAppPreferencesService>().UpdatePreferredMedications(new List<string> { insulin.Id });
                IoCRegistry.Locate<IBDNavigationService>().NavigateTo<LogDataViewModel>(null);
            });

            await AppStart.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is LogDataPopup popup
                && Shown(popup).OfType<Button>().Any(b => b.Text == "Log and track"));
            await MainLoop.Run(() => PopupNavigation.Instance.PopAsync());
        }

        /// <summary>A user signed in on the started app, with the content the sync server holds.</summary>
        static async Task<AppStart> SignedInWithTheSyncedContent()
        {
            var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(() => IoCRegistry.Locate<IRepositoryService>().SyncOnce());
            return start;
        }

        static IEnumerable<Element> Shown(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => Shown(child).Prepend(child));
    }
}
