/*
 * Drives three small components with synthetic touches and method calls: an ExpanderLayout toggled
 * by tapping its first child, an ExpandableTray moved by Expand and Collapse, and an
 * AddMedicationEntry whose command must fire only for a release inside it. Each test starts Forms
 * through FormsApp.Start, builds or touches views inside MainLoop.Run, and then polls with
 * FormsApp.Until wherever the result comes after animations or posted work.
 */
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Effects.Touch;
using Pelnoro.Components;
using Pelnoro.Components.Data;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("LdClient")]
    public class ExpanderTests
    {
        /// <summary>
        /// Sends a press and then a release at the same point for touch id 1 straight into the
        /// effect's handler, as one finger tapping.
        /// </summary>
        static void Tap(TouchEffect touch, Element element, Point at)
        {
            touch.OnTouchAction(element, new TouchActionEventArgs(1, TouchActionType.Pressed, at, true));
            touch.OnTouchAction(element, new TouchActionEventArgs(1, TouchActionType.Released, at, false));
        }

        [Fact]
        public async Task TappingAQuestionShowsItsAnswerAndTappingAgainHidesIt()
        {
            await FormsApp.Start();
            ExpanderLayout expander = null, empty = null;
            await MainLoop.Run(() =>
            {
                var scroll = new ScrollView();
                expander = new ExpanderLayout(new ExpanderData("What is HbA1c?", "Your average glucose over three months."), scroll);
                scroll.Content = expander;
                // An answer of empty text: the test later asserts that this expander builds no
                // children at all.
                empty = new ExpanderLayout(new ExpanderData("What is HbA1c?", ""), scroll);
            });
            // The test relies on the children being row, answer and separator, in that order.
            var row = (View)expander.Children[0];
            var answer = expander.Children[1];
            var separator = expander.Children[2];
            var touch = row.Effects.OfType<TouchEffect>().Single();

            await MainLoop.Run(() => Tap(touch, row, Point.Zero));
            await FormsApp.Until(() => expander.Expanded);
            Assert.True(answer.IsVisible && expander.HasExpanded && !separator.IsVisible);

            await MainLoop.Run(() => Tap(touch, row, Point.Zero));
            await FormsApp.Until(() => !expander.Expanded);
            await FormsApp.Until(() => !answer.IsVisible && separator.IsVisible);
            // HasExpanded stays true after collapsing, so it records that the answer was opened at
            // least once.
            Assert.True(expander.HasExpanded);
            Assert.Empty(empty.Children);
        }

        [Fact]
        public async Task TrayExpandsByItsMarginAndCollapsesBack()
        {
            await FormsApp.Start();
            // The margin is the distance Expand moves the tray down, checked below as a
            // TranslationY of exactly 240 and then 0 after Collapse.
            var tray = new ExpandableTray { ExpandMargin = 240 };

            await MainLoop.Run(() => tray.Expand());
            await FormsApp.Until(() => tray.TranslationY == 240);
            await MainLoop.Run(() => tray.Collapse());
            await FormsApp.Until(() => tray.TranslationY == 0);
        }

        [Fact]
        public async Task AddMedicationRowRunsItsCommandOnlyWhenTheTouchEndsOnIt()
        {
            await FormsApp.Start();
            var runs = 0;
            AddMedicationEntry entry = null;
            await MainLoop.Run(() =>
            {
                entry = new AddMedicationEntry { ClickedCommand = new Command(() => runs++) };
                // Bounds of 320 by 48 put the release at (10, 10) inside the layout and the one at
                // (400, 10) outside it.
                entry.TouchableLayout.Layout(new Rectangle(0, 0, 320, 48));
            });
            var touch = entry.TouchableLayout.Effects.OfType<TouchEffect>().Single();

            await MainLoop.Run(() => Tap(touch, entry.TouchableLayout, new Point(10, 10)));
            // Checked right after the tap with no polling, so the command runs within the touch
            // handling itself.
            Assert.Equal(1, runs);
            await MainLoop.Run(() => Tap(touch, entry.TouchableLayout, new Point(400, 10)));
            Assert.Equal(1, runs);
            // A release outside runs nothing and still leaves the row at full opacity.
            Assert.Equal(1, entry.Opacity);
        }
    }
}
