/*
 * Runs two UI tests of the chat components, each after FormsApp.Start has set up the Forms
 * application on the main loop. The first builds a ChatMessageGroup from a message with two text
 * attachments, sizes the first ChatBubble's content, and sends a released touch through its
 * TouchEffect. It then checks which URL reached OnUrlPressed. The second registers a fake content
 * service whose save always fails, clicks a ChatArticleButton's bookmark twice, and counts the
 * save and unsave calls the fake recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Tests.IDM.ViewModels;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    /// <summary>
    /// xUnit runs tests that share a collection one after another, so these never overlap with
    /// other tests that also replace the process-wide Application.Current.
    /// </summary>
    [Collection("LdClient")]
    public class ChatMessageGroupTests
    {
        /// <summary>
        /// A coach's message of two texts, each with a link: tapping the first text opens its own
        /// link.
        /// </summary>
        [Fact]
        public async Task TappingTheFirstOfTwoLinkedTextsOpensItsOwnLink()
        {
            await FormsApp.Start();
            string opened = null;
            await MainLoop.Run(() =>
            {
                Application.Current.MainPage = new ContentPage();
                // The callback stores whatever URL it receives; if no link is reported, opened
                // stays null and the final assertion fails.
                var group = new ChatMessageGroup { OnUrlPressed = url => opened = (string)url };
                group.Message = new Message
                {
                    Attachments = new List<MessageAttachment>
                    {
                        new MessageAttachment { Type = enumAttachmentType.Text, Text = "Read https://example.com/first today" },
                        new MessageAttachment { Type = enumAttachmentType.Text, Text = "Or see https://example.com/second" }
                    }
                };
                // The first ChatBubble child is taken as the bubble for the first attachment.
                var first = group.Children.OfType<ChatBubble>().First();
                // Laying out the content gives it a 240 x 60 size, so the touch point at (10, 10)
                // falls inside the first text.
                first.Content.Layout(new Rectangle(0, 0, 240, 60));
                // Single also checks that exactly one TouchEffect is attached; the Released action
                // is handed straight to the effect's handler, as a finished tap would be.
                first.Effects.OfType<TouchEffect>().Single()
                    .OnTouchAction(first, new TouchActionEventArgs(1, TouchActionType.Released, new Point(10, 10), false));
            });
            // The expected link stops at the space, so " today" is not part of the URL.
            Assert.Equal("https://example.com/first", opened);
        }

        /// <summary>
        /// An article's bookmark whose save fails stays unsaved, so the next tap saves it again.
        /// </summary>
        [Fact]
        public async Task ABookmarkThatFailsToSaveIsSavedAgainOnTheNextTap()
        {
            await FormsApp.Start();
            var content = Fake<IContentSelectorService>.Create(out var service);
            // Every SaveContentItem call returns a faulted task, which is how the failing save is
            // simulated.
            content.Handlers["SaveContentItem"] = a => Task.FromException(new InvalidOperationException("offline"));
            IoCRegistry.Register(() => service);
            // The service is made reachable both through the IoC registry and through the
            // CommonServiceLocator provider built on SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => new SimpleIocLocatorProvider(SimpleIoc.Default));
            await MainLoop.Run(() =>
            {
                // OnBookmarkPressed gets a no-op handler so the click runs without an outside
                // effect; the bookmark button is looked up by its XAML name.
                var bookmark = new ChatArticleButton { ContentId = "art-1", OnBookmarkPressed = (id, type, saved) => { } }.FindByName<BDImageButton>("bookmarkBtn");
                bookmark.SendClicked();
                // If the failed save had left the bookmark marked as saved, this second click
                // would call UnsaveContentItem instead of saving again.
                bookmark.SendClicked();
            });
            Assert.Equal(2, content.CallsTo("SaveContentItem").Count);
            // No unsave call confirms that the first click's failure reset the bookmark's state.
            Assert.Empty(content.CallsTo("UnsaveContentItem"));
        }
    }
}
