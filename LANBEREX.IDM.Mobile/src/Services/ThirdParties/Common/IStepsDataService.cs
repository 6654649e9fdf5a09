namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    /// <summary>
    /// Saves step counts read from a health platform.
    /// </summary>
    public interface IStepsDataService : IThirdPartyDataService
    {
    }
}
