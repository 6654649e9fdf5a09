/*
 * Posts a question to the coach chat of a signed-in user and polls until the conversation holds
 * both the user's message and a reply whose attachment text contains the question.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class ChatTests
    {
        [Fact]
        public async Task AMessageToTheCoachIsAnsweredInTheConversation()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var chat = AppHost.Open<RalrenorChatViewModel>();

            // `Execute` returns before any reply arrives, so the result is polled below.
            chat.PostMessageCommand.Execute("How do I log insulin?");

            // The app adds to the conversation off this thread: a read that meets an addition is read again.
            await AppHost.Until(() =>
            {
                try
                {
                    // The user's message must have exactly one attachment whose text is the
                    // question; `Single` throws otherwise, which ends the wait with an error.
                    return chat.Conversation?.Messages?.Any(m => !m.IsUserMessage && m.Attachments.Any(a => a.Text?.Contains("How do I log insulin?") == true)) == true
                        && chat.Conversation.Messages.Any(m => m.IsUserMessage && m.Attachments.Single().Text == "How do I log insulin?");
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            });
        }
    }
}
