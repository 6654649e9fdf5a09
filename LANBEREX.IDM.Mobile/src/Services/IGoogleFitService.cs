namespace LANBEREX.IDM.Mobile.Services
{
    /// <summary>
    /// The Google Fit integration: a fitness tracker service.
    /// </summary>
    public interface IGoogleFitService : IBaseFitnessTrackerService
    {
    }
}
