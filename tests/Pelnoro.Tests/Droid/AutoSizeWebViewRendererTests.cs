/*
 * Checks that the auto-sizing web view renderer loads the element's HTML into its native control
 * with its own client and no vertical scrollbar, sizes the element to the page height, and keeps
 * the loaded page when the string is later set empty.
 */
using LANBEREX.Common.Droid.Renderers.WebViews;
using LANBEREX.Common.Mobile.Components.WebViews;
using System.Threading.Tasks;
using Xunit;

namespace Pelnoro.Tests.Droid
{
    public class AutoSizeWebViewRendererTests
    {
        [Fact]
        public async Task HtmlStringIsLoadedAndTheViewTakesThePageHeight()
        {
            var view = new AutoSizeWebView();
            var renderer = new AutoSizeWebViewRenderer(Android.App.Application.Context);

            await MainLoop.Run(() =>
            {
                renderer.SetElement(view);
                renderer.Control.ContentHeight = 120;
                view.HtmlString = "<p>Walk 20 minutes</p>";
            });
            // Lets any work the first run posted to the main loop finish before the asserts read
            // the control and the element.
            await MainLoop.Run(() => { });

            Assert.Equal("<p>Walk 20 minutes</p>", renderer.Control.Data);
            Assert.IsType<AutoSizeWebViewClient>(renderer.Control.WebViewClient);
            Assert.False(renderer.Control.VerticalScrollBarEnabled);
            Assert.Equal(120, view.HeightRequest);

            await MainLoop.Run(() => view.HtmlString = "");
            Assert.Equal("<p>Walk 20 minutes</p>", renderer.Control.Data);
        }
    }
}
