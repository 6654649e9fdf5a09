using System;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    /// <summary>
    /// Alert that offers a retry; the result is the text on the pressed button, so the two button
    /// texts should differ.
    /// </summary>
    public interface IRetryAlert
    {
        /// <summary>
        /// Display the Alert with the given Buttons
        /// </summary>
        /// <param name="title">The Title to Display</param>
        /// <param name="message">The Message to Display</param>
        /// <param name="retryButtonText">The Text on the Retry Button</param>
        /// <param name="okCancelButtonText">The Text for the Ok/Cancel Button</param>
        /// <param name="retryCount">A Count of the number of times a Retry has occured</param>
        /// <returns>The Text on the Button that Is clicked by the user</returns>
        Task<String> Display(string title, string message, string retryButtonText, string okCancelButtonText, int retryCount);

        /// <summary>
        /// Closes the alert
        /// </summary>
        void CloseAlert();
    }
}
