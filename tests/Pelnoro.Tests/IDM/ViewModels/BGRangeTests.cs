/*
 * Runs the target-range view model against the full app with a signed-in user. It loads the stored
 * range, switches the unit to mmol/L and saves a new range. It checks the shown texts and the
 * preferences after each step, waiting with `Until` because the texts are filled after a command
 * ends.
 */
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.BGRange;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class BGRangeTests
    {
        [Fact]
        public async Task TheTargetRangeIsShownInThePreferredUnitSwitchedToMmolAndSaved()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            // As BGRangeView locates it.
            var range = IoCRegistry.Locate<BGRangeViewModel>(true, true);

            // `Tap` waits only until the command can run again, so the texts are polled next.
            await AppHost.Tap(range.LoadCommand);
            await AppHost.Until(() => range.BgRangeHighText != null);
            Assert.Equal(("80", "180", "Enter a range between 50 and 300 mg/dL."), (range.BgRangeLowText, range.BgRangeHighText, range.Instruction));

            await AppHost.Tap(range.UnitChangeCommand, "mmol/L");
            // The asserted pairs fit dividing by 18: 80 mg/dL gives 4.4 and 180 gives 10.
            await AppHost.Until(() => range.Unit == UnitOfMeasure.MillimolesPerLiter && range.BgRangeLowText == "4.4");
            Assert.Equal("10", range.BgRangeHighText);
            var preferences = AppHost.Locate<IAppPreferencesService>();
            // Switching the unit is also written to the preferences.
            Assert.Equal(UnitOfMeasure.MillimolesPerLiter, preferences.GetPreferredBgUnit());

            await AppHost.Tap(range.UpdateBGRangeCommand, (new BDQuantity(5.0m, UnitOfMeasure.MillimolesPerLiter), new BDQuantity(9.0m, UnitOfMeasure.MillimolesPerLiter)));
            await AppHost.Until(() => range.BgRangeLowText != "4.4");
            Assert.Equal(("5.0", "9.0"), (range.BgRangeLowText, range.BgRangeHighText));
            // Read back in mg/dL, the saved range is 5.0 × 18 = 90 and 9.0 × 18 = 162.
            Assert.Equal((90, 162), ((int)preferences.TargetBgRangeLow(UnitOfMeasure.MilligramsPerDeciliter).Value, (int)preferences.TargetBgRangeHigh(UnitOfMeasure.MilligramsPerDeciliter).Value));
        }
    }
}
