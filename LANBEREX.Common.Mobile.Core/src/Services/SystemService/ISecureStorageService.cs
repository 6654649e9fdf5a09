using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
    /// <summary>
    /// Service for managing encrypted storage on each platform.
    /// Allows storing security credentials of strings in a sensible way
    /// </summary>
    public interface ISecureStorageService
    {
        /// <summary>
        /// Sets with a specified key asynchronous.
        /// </summary>
        /// <returns>The with a specified key asynchronous.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        Task SetAsync(string key, string value);

        /// <summary>
        /// Sets the with the active logged on user to the Key-Value async.
        /// Logged on user is from the locator idService.GetLoggedOnPatient()
        /// </summary>
        /// <returns>The asynchronous.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        Task SetAsyncWithAuth(string key, string value);

        /// <summary>
        /// Gets with the specified key async.
        /// </summary>
        /// <returns>The with specified key async.</returns>
        /// <param name="key">Key.</param>
        Task<string> GetAsync(string key);

        /// <summary>
        /// Remove the specified key.
        /// </summary>
        /// <returns>The remove.</returns>
        /// <param name="key">Key.</param>
        bool Remove(string key);

        /// <summary>
        /// Removes the All data.
        /// </summary>
        void RemoveAll();
    }
}
