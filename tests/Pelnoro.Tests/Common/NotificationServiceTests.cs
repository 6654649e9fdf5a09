/*
 * Checks NotificationService against a platform that records what it is handed. An alert is shown
 * through Alert, and its task ends with the first button pressed; a notification goes to Notify as
 * the same object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using Xunit;

namespace Pelnoro.Tests.Common
{
    public class NotificationServiceTests
    {
        /// <summary>
        /// Keeps the last alert shown and the notifications passed in; NotifyClearAll empties that
        /// list.
        /// </summary>
        class RecordingPlatform : INotificationPlatform
        {
            public readonly List<NotificationEventArgs> Notified = new List<NotificationEventArgs>();
            public AlertEventArgs Shown;
            public void Notify(NotificationEventArgs e, object viewContext) => Notified.Add(e);
            public void NotifyClearAll(object viewContext) => Notified.Clear();
            public void Alert(AlertEventArgs e, object viewContext) => Shown = e;
            public void DismissSpringboardAlert() { }
            public void RequestAuthorization() { }
        }

        [Fact]
        public async Task AnAlertAnswersWithTheFirstButtonPressedAndRunsItsActionOnce()
        {
            var platform = new RecordingPlatform();
            var service = new NotificationService(platform);
            var confirmed = 0;
            var args = new AlertEventArgs { Title = "Sync", Message = "Retry?", TapOutsideToDismiss = true };
            args.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, "Retry", () => confirmed++));
            args.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, "Later", null));

            var answer = service.AlertAsync(args);
            Assert.Equal("Retry?", platform.Shown.Message);
            Assert.True(platform.Shown.TapOutsideToDismiss);
            // The buttons are pressed through the alert the platform received: the first button
            // twice, then the second.
            platform.Shown.Buttons[0].ButtonAction();
            platform.Shown.Buttons[0].ButtonAction();
            platform.Shown.Buttons[1].ButtonAction();

            // The answer is the first press; the repeat and the cancel press neither change it nor
            // run the confirm action again.
            Assert.Equal(AlertButtonType.Confirm, (await answer).ButtonType);
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void ANotificationIsHandedToThePlatform()
        {
            var platform = new RecordingPlatform();
            var notification = new NotificationEventArgs();
            new NotificationService(platform).Notify(notification);
            Assert.Same(notification, Assert.Single(platform.Notified));
        }
    }
}
