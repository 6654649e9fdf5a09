/*
 * Walks the first start from region choice to sign-up. The region page must suggest US and store
 * it. Its sign-up command navigates to the legal page with a new-user AuthModel. The terms link
 * opens a scrolling text popup, and agreeing is enabled only after the checkbox is ticked.
 * Agreeing then navigates to the auth page with the same AuthModel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class FirstStartTests
    {
        [Fact]
        public async Task TheSuggestedRegionIsTakenAndTheTermsReadAndAgreedBeforeSignUp()
        {
            await using var app = await AppHost.Start();
            var regions = AppHost.Open<RegionSelectionViewModel>();
            await AppHost.Until(() => regions.SelectedRegion != null);
            Assert.Equal("US", regions.SelectedRegion.Country);

            await AppHost.Tap(regions.SignupCommand);

            await AppHost.Until(() => app.Navigations.Any());
            // Single also asserts that sign-up made exactly one navigation.
            var (to, parameter) = app.Navigations.Single();
            Assert.Equal(nameof(LegalPageViewModel), to);
            Assert.True(((AuthModel)parameter).IsNewUser);
            Assert.Equal("US", AppHost.Locate<IConfigBuilder>().GetConfiguredRegion().Country);

            var legal = AppHost.Open<LegalPageViewModel>(parameter);
            legal.TocCommand.Execute(null);
            // The second navigation, at index 1, is the popup the terms link opened.
            await AppHost.Until(() => app.Navigations.Count == 2);
            Assert.Equal(nameof(PopupTextScrollViewModel), app.Navigations[1].To);
            Assert.Contains("Terms", ((Dictionary<string, string>)app.Navigations[1].Parameter)["title"]);
            // Reading the terms alone leaves agreeing disabled.
            Assert.False(legal.IsEnabled);

            legal.CheckboxCommand.Execute(null);
            Assert.True(legal.IsEnabled);
            legal.AgreeCommand.Execute(null);
            // The tuple compares the same AuthModel instance that was passed to the legal page.
            Assert.Equal((nameof(AuthViewModel), parameter), app.Navigations.Last());
        }
    }
}
