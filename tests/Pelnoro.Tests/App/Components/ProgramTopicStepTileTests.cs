/*
 * Checks that a ProgramTopicStepTile given a ContentWrapper of type "video" copies its Label into
 * the visible VideoProgramTypeTitle label.
 */
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using Pelnoro.Components.Content;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    [Collection("LdClient")]
    public class ProgramTopicStepTileTests
    {
        /// <summary>A program topic's video step shows its label as the video's title.</summary>
        [Fact]
        public async Task AVideoStepShowsItsLabel()
        {
            await FormsApp.Start();
            Label title = null;
            await MainLoop.Run(() =>
            {
                // Built and read on the main loop; the label's text and visibility are checked off
                // it afterwards.
                var tile = new ProgramTopicStepTile { TopicItemData = new ContentWrapper { ContentType = "video", Label = "Checking your glucose" } };
                title = tile.FindByName<Label>("VideoProgramTypeTitle");
            });
            Assert.Equal("Checking your glucose", title.Text);
            Assert.True(title.IsVisible);
        }
    }
}
