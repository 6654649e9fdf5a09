/*
 * Stores two boolean app preferences in local preferences, each keyed by its property name,
 * defaulting to true and false.
 */
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Mobile.Services.SystemService
{
  public class UserDefaults : IUserDefaults
  {
    private readonly ILocalPreferences _localPreferences = null;

    public UserDefaults(ILocalPreferences localPreferences)
    {
      _localPreferences = localPreferences;
    }

    public bool ShouldShowHealthKitDialog
    {
      // The key is the property name, so renaming the property orphans the stored value.
      get { return _localPreferences.Get(nameof(ShouldShowHealthKitDialog), true); }
      set { _localPreferences.Set(nameof(ShouldShowHealthKitDialog), value); }
    }

    public bool IsOverrideCpoEnabled
    {
      get { return _localPreferences.Get(nameof(IsOverrideCpoEnabled), false); }
      set { _localPreferences.Set(nameof(IsOverrideCpoEnabled), value); }
    }
  }
}
