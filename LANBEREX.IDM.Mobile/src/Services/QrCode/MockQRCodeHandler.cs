/*
 * Stands in for QR handling: it shows the scanned text in an alert with one OK button, then adds a
 * fixed tag to the user's profile and returns that task to the caller. Its dependencies are looked
 * up in IoCRegistry on each property access instead of being injected.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using static LANBEREX.Docstore.Models.IdmUser;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.QrCode
{
    public class MockQRCodeHandler : IQRCodeHandler
    {
        private IIdmUserProfileService _userProfileService => IoCRegistry.Locate<IIdmUserProfileService>();
        private IErrorHandler _errorHandler => IoCRegistry.Locate<IErrorHandler>();
        private INotificationService _notificationService => IoCRegistry.Locate<INotificationService>();

        //This will define a tag which is added to the IDM user's profile to parse as
        // a value on if this person has completed the attached workflow/task/scan QR code
        private const string _tagTypeToAddToProfile = "bd_and_me";
        private const string _tagNameToAddToProfile = "bd_and_me";

        public MockQRCodeHandler()
        {
        }

        public Task HandleQRCodeAction(string qrAction)
        {
            try
            {

                AlertEventArgs displayAlertToUser = new AlertEventArgs()
                {
                    AlertType = AlertEventType.Other,
                    Title = "The value you scanned is: ",
                    Message = qrAction
                };
                displayAlertToUser.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, AppResources.Ok, () =>
                {
                }));
                // The alert task is not awaited, so the tag request starts without waiting for the
                // user to close the alert.
                _notificationService.AlertAsync(displayAlertToUser);

                Tag tagToAdd = new Tag(_tagTypeToAddToProfile, _tagNameToAddToProfile, 1.0f);
                // The caller awaits this task, so failures inside it reach the caller, not the
                // catch below.
                return _userProfileService.AddUserProfileTag(tagToAdd);

            }
            catch (Exception ex)
            {
                // Only catches exceptions thrown synchronously while building the alert or
                // starting either call.
                _errorHandler.LogError(this, "Failure to mock handle qr code", ex);

                // ensure that the exception bubbles up
                throw ex;
            }
        }
    }
}
