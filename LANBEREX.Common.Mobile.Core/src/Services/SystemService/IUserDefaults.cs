/*
 * Two read-write boolean settings exposed as properties.
 */
namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
    public interface IUserDefaults
    {
        bool ShouldShowHealthKitDialog { get; set; }
        bool IsOverrideCpoEnabled { get; set; }

    }
}
