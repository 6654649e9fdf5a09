namespace LANBEREX.Common.Mobile.Core.Services
{
    public interface IAppsFlyerService
    {
        /// <summary>
        /// Checks whether AppsFLyer analytics is activated
        /// </summary>
        bool IsActivated
        {
            // The setter is public, so callers can set the flag without calling ActivateAppEvents.
            get;
            set;
        }

        /// <summary>
        /// Activates the AppsFlyer analytics
        /// </summary>
        void ActivateAppEvents();
    }
}
