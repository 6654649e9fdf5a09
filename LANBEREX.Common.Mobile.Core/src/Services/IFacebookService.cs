namespace LANBEREX.Common.Mobile.Core.Services
{
    public interface IFacebookService
    {
        /// <summary>
        /// Checks whether Facebook SDK is initialized
        /// </summary>
        bool IsActivated
        {
            // The setter is public, so callers can set the flag without calling ActivateAppEvents.
            get;
            set;
        }

        /// <summary>
        /// Initializes Facebook SDK
        /// </summary>
        void ActivateAppEvents();
    }
}
