/*
 * Outcome codes for a basal template check, with Success as zero and failures after it.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDBasalTemplateStatus
    {
        Success = 0,
        Null,
        InitError,
        Invalid,
        TemplateMaxExceeded,
        TimeBlockMaxExceeded,
        DurationExceeded
    }
}
