/*
 * Roles an alert button can take; an unset field reads Default.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public enum AlertButtonType
    {
        Default,
        Confirm,
        Cancel
    }
}
