namespace LANBEREX.IDM.Mobile.Services
{
    /// <summary>
    /// Font scale lookups for the current device.
    /// </summary>
    public interface IFontService
    {
        /// <summary>
        /// Returns the Auth0 font scale for the current device
        /// </summary>
        /// <returns>Returns e.g. 1.10f for 'SMALL', 1.45f for 'LARGE' etc</returns>
        string GetAuth0FontScale();

        /// <summary>
        /// Returns a semantic/arbitrary font bucket. This takes the Auth0 font scale
        /// value and returns SMALL, LARGE or DEFAULT. This way, we're not directly
        /// coupling our font stuff to Auth0.
        /// </summary>
        /// <returns></returns>
        FontBucket GetCurrentFontBucket();
    }
}
