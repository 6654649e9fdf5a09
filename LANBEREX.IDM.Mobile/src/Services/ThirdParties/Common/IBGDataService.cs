namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    /// <summary>
    /// Saves blood glucose readings read from a health platform.
    /// </summary>
    public interface IBGDataService : IThirdPartyDataService
    {
    }
}
