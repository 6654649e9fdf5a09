/*
 * Drives whole pages of the app started by AppStart, each test on a fresh app folder and servers:
 * it waits for WelcomePage, signs a user in, then opens view models through IBDNavigationService
 * and acts on the page or popup on top. Anything touching views runs inside MainLoop.Run, and
 * AppStart.Until polls conditions on the main loop because results come after posted work. Speech
 * is fed by queueing text on SpeechRecognizer.Utterances before a listen starts, and popups left
 * open are cleared with PopAllAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Speech;
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using Pelnoro.Components.Data;
using Pelnoro.Pages;
using Pelnoro.Tests.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;
using Xunit;

namespace Pelnoro.Tests.App.Pages
{
    /// <summary>
    /// Tests in this collection run one after another, so they never use the process-wide IoC
    /// container and popup stack at the same time.
    /// </summary>
    [Collection("View models")]
    public class LoggingPagesTests
    {
        /// <summary>
        /// The onboarding quiz the sync server holds asks a new user for the target range before
        /// its closing dialog; the range saved there is the one the charts and the PDF report read.
        /// </summary>
        [Fact]
        public async Task TheOnboardingAsksForTheTargetRangeThatThePdfReportDraws()
        {
            // Disposing the start at the end deletes the local store, resets the container, stops
            // the servers and removes the app folder.
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // The onboarding quiz opened as the onboarding page opens it for a new user.
            await MainLoop.Run(async () =>
            {
                // Syncing first puts the server's content in the local store before
                // GetOnboardingQuiz reads the quiz.
                await IoCRegistry.Locate<IRepositoryService>().SyncOnce();
                var navigation = IoCRegistry.Locate<IBDNavigationService>();
                // NextPage names the Dashboard as where the workflow leads, and CanGoBack false
                // leaves no back step.
                navigation.NavigateTo<WorkflowPageViewModel>(new Dictionary<WorkflowNavigationParameters, object>
                {
                    [WorkflowNavigationParameters.Workflow] = await IoCRegistry.Locate<IContentSelectorService>().GetOnboardingQuiz(null),
                    [WorkflowNavigationParameters.NextPage] = navigation.GetKey<DashboardHomeViewModel>(),
                    [WorkflowNavigationParameters.CanGoBack] = false
                });
            });
            // The quiz's page is the one view of the workflow page without an AutomationId of its own.
            await AppStart.Until(() => start.CurrentPage is WorkflowPage && start.Find<HybridWebView>(null)?.Source?.Contains("onboarding-type-2") == true);
            // Feeds the web view a selectionChanged message choosing onboarding-type-2, the item
            // the wait above found in its Source.
            await MainLoop.Run(() => start.Find<HybridWebView>(null).InvokeAction("{\"eventName\":\"selectionChanged\",\"data\":{\"selectedItems\":[\"onboarding-type-2\"]}}"));
            await MainLoop.Run(() => start.Find<Button>("NextButton").SendClicked());

            // The range step opens with 180 already in the max entry, and the test accepts it
            // unchanged.
            await AppStart.Until(() => RangeStep(start).IsVisible && start.Find<Entry>("BGRangeMaxEntry").Text == "180");
            await MainLoop.Run(() => start.Find<Button>("BGRangeAcceptButton").SendClicked());
            var preferences = IoCRegistry.Locate<IAppPreferencesService>();
            // Polled, since the range may be stored after the click returns; exactly one must
            // result.
            await AppStart.Until(() => preferences.GetBGTargetRanges().Count == 1);
            var range = preferences.GetBGTargetRanges().Single();
            // Both bounds are converted to mg/dL before comparing, so the check holds whatever
            // unit they were stored in; the accepted defaults are 80 and 180.
            Assert.Equal((80m, 180m), (range.TargetBgLow.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value, range.TargetBgHigh.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value));
            await AppStart.Until(() => !RangeStep(start).IsVisible && start.Find<Button>("NextButton").IsVisible);

            // The week's PDF report of a reading, drawn against that range.
            await IoCRegistry.Locate<IPersonalDataService>().LogBloodGlucoseLevel(new BDQuantity(185, UnitOfMeasure.MilligramsPerDeciliter), DateTimeOffset.Now.AddMinutes(-5));
            // The reading of 185 logged just before lies above the 180 limit; the report covers
            // the seven days up to today.
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<PdrFormatViewModel>(new[] { DateTime.Today.AddDays(-7), DateTime.Today }));
            PdrFormat format = null;
            await AppStart.Until(() => (format = PopupNavigation.Instance.PopupStack.LastOrDefault() as PdrFormat) != null);
            await MainLoop.Run(() =>
            {
                // The page and the popup are laid out to the screen's size first, as shown pages
                // are, so their views have bounds before the buttons are used.
                LaidOut(start.App.MainPage);
                LaidOut(format);
                // The PDF format is chosen through the view model's command before Generate is
                // clicked.
                format.ViewModel.UpdateFormatCommand.Execute(format.ViewModel.FormatOptions.Single(f => f.Label == "PDF"));
                format.FindByName<Button>("GenerateButton").SendClicked();
            });
            DataReportPage report = null;
            await AppStart.Until(() => (report = PopupNavigation.Instance.PopupStack.LastOrDefault() as DataReportPage) != null, 30);
            // Url holds a file path; its text must begin with the %PDF header and end with the
            // %%EOF marker.
            var pdf = System.IO.File.ReadAllText(report.ViewModel.Url);
            Assert.True(pdf.StartsWith("%PDF") && pdf.TrimEnd().EndsWith("%%EOF"));
            // The popups are kept across starts in this process.
            await MainLoop.Run(() => PopupNavigation.Instance.PopAllAsync(false));
        }

        /// <summary>
        /// With steps on, the voice page first offers what to log: blood glucose tapped there is
        /// listened for, the coach's service reads the value said and Save logs it.
        /// </summary>
        [Fact]
        public async Task AReadingSaidOnTheVoicePageIsSaved()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(() => IoCRegistry.Locate<IAppPreferencesService>().EnableSteps(true));
            // Queued before the popup opens, so the first listen hears "120".
            SpeechRecognizer.Utterances.Enqueue("120");
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<VoiceLogDataViewModel>());
            VoiceLogDataPopup popup = null;
            // Two choices must appear in the available list, blood glucose first, as the page
            // offers them with steps on.
            await AppStart.Until(() => (popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as VoiceLogDataPopup)?.FindByName<StackLayout>("AvailableItemsContainer").Children.Count == 2);

            await MainLoop.Run(() => TapBloodGlucose(popup));
            await AppStart.Until(() => popup.FindByName<Button>("DoneButton").IsVisible);
            await MainLoop.Run(() => popup.FindByName<Button>("DoneButton").SendClicked());
            await MainLoop.Run(() => popup.FindByName<Button>("SaveButton").SendClicked());

            // An empty popup stack shows Save closed the popup; the newest reading must then be
            // 120 mg/dL.
            await AppStart.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            var reading = await IoCRegistry.Locate<IBGEventDataService>().GetLastAsync(true);
            Assert.Equal(120m, reading.Quantity.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value);
        }

        /// <summary>
        /// Two readings said a minute apart and then set to the same minute are both marked as
        /// duplicates once one of them is changed, and Save is then off.
        /// </summary>
        [Fact]
        public async Task TwoReadingsSetToTheSameMinuteLeaveSaveOff()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(() => IoCRegistry.Locate<IAppPreferencesService>().EnableSteps(true));
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<VoiceLogDataViewModel>());
            VoiceLogDataPopup popup = null;
            await AppStart.Until(() => (popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as VoiceLogDataPopup)?.FindByName<StackLayout>("AvailableItemsContainer").Children.Count == 2);
            // Reread on each call, since the logged entries change as readings come in.
            List<DataLogEntry> Entries() => popup.FindByName<StackLayout>("LoggedItemsCointainer").Children.OfType<DataLogEntry>().ToList();
            foreach (var said in new[] { "120", "130" })
            {
                // Before the second reading, the first one's time is moved a minute back, so the
                // two start a minute apart.
                var count = Entries().Count;
                // The reading before was said a minute earlier.
                if (count > 0)
                    await MainLoop.Run(() => popup.ViewModel.LogProperties[0].DateTime = popup.ViewModel.LogProperties[0].DateTime.AddMinutes(-1));
                SpeechRecognizer.Utterances.Enqueue(said);
                await MainLoop.Run(() => TapBloodGlucose(popup));
                // Each utterance must add one entry and bring Done back before the next is said.
                await AppStart.Until(() => Entries().Count == count + 1 && popup.FindByName<Button>("DoneButton").IsVisible);
            }
            await MainLoop.Run(() => popup.FindByName<Button>("DoneButton").SendClicked());

            var save = popup.FindByName<Button>("SaveButton");
            // With two readings a minute apart, Save must first turn on before they are made
            // equal.
            await AppStart.Until(() => save.IsEnabled);
            await MainLoop.Run(() =>
            {
                // The second entry takes the first's time, then the first's value changes, which
                // is what marks both as duplicates.
                var entries = Entries();
                entries[1].DateTime = entries[0].DateTime;
                entries[0].Value = "125";
            });
            // A fixed wait, since Save staying off cannot be polled for; the checks then read on
            // the main loop.
            await Task.Delay(500);
            Assert.False(await AppStart.OnMainLoop(() => save.IsEnabled));
            Assert.All(Entries(), entry => Assert.False(entry.IsValid));
            await MainLoop.Run(() => PopupNavigation.Instance.PopAllAsync(false));
        }

        /// <summary>The Dashboard's injection shortcut names each body area once, also on coming back to it.</summary>
        [Fact]
        public async Task TheDashboardNamesEachInjectionAreaOnce()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            var navigation = await AppStart.OnMainLoop(() => IoCRegistry.Locate<IBDNavigationService>());
            await MainLoop.Run(() => navigation.NavigateTo<DashboardHomeViewModel>());
            // The areas must be present before leaving, so the later check sees a list filled on
            // both visits.
            await AppStart.Until(() => start.CurrentPage is DashboardHome && Areas(start).Any());
            await MainLoop.Run(() => navigation.NavigateTo<DataVisualizationViewModel>());
            await AppStart.Until(() => start.CurrentPage is DataVisualizationPage);
            await MainLoop.Run(() => navigation.NavigateTo<DashboardHomeViewModel>());
            await AppStart.Until(() => start.CurrentPage is DashboardHome);
            // Gives the returning Dashboard time to refill the list before it is read.
            await Task.Delay(500);

            // Exactly these four names in this order: a repeat from the second visit would
            // lengthen the array.
            Assert.Equal(new[] { "Thigh", "Stomach", "Buttock", "Arm" }, await AppStart.OnMainLoop(() => Areas(start)));
        }

        /// <summary>The finger lands on the voice page's first choice, blood glucose.</summary>
        static void TapBloodGlucose(VoiceLogDataPopup popup)
        {
            // Laid out first so the layout has bounds holding (10, 10), where both the press and
            // the release land, with touch id 0.
            LaidOut(popup);
            var bloodGlucose = (ItemToLogView)popup.FindByName<StackLayout>("AvailableItemsContainer").Children[0];
            var touch = bloodGlucose.TouchableLayout.Effects.OfType<TouchEffect>().Single();
            touch.OnTouchAction(bloodGlucose.TouchableLayout, new TouchActionEventArgs(0, TouchActionType.Pressed, new Point(10, 10), true));
            touch.OnTouchAction(bloodGlucose.TouchableLayout, new TouchActionEventArgs(0, TouchActionType.Released, new Point(10, 10), false));
        }

        /// <summary>A page shown: Android lays it out on the screen.</summary>
        static void LaidOut(Page page) => page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));

        /// <summary>
        /// The range step is the BGRangeOnboardingView named BGOnboardingView on the current page;
        /// its IsVisible tells whether that step is showing.
        /// </summary>
        static View RangeStep(AppStart start) => start.CurrentPage.FindByName<BGRangeOnboardingView>("BGOnboardingView");

        /// <summary>
        /// Walks SiteRotationSelector's ScrollView to its StackLayout and collects its labels' text
        /// in order; any other tree throws on the casts.
        /// </summary>
        static string[] Areas(AppStart start) =>
            ((StackLayout)((ScrollView)start.CurrentPage.FindByName<SiteRotationSelector>("SiteRotationSelector").Content).Content)
                .Children.OfType<Label>().Select(l => l.Text).ToArray();
    }
}
