/*
 * Gives platform secure storage a common front. Public methods validate arguments and pass them to
 * protected Platform hooks, which throw NotImplementedException unless a subclass overrides them.
 * SetAsync and SetAsyncWithAuth differ only in the isAuthRequired flag they pass.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Services.SystemService
{
  public abstract class SecureStorageServiceBase : ISecureStorageService
  {
    /// <summary>
    /// Alias for <c>Xamarin.Essentials.AppInfo.PackageName</c>.
    /// </summary>
    public static readonly string Alias = $"{AppInfo.PackageName}.xamarinessentials";

    /// <inheritdoc/>
    public Task SetAsyncWithAuth(string key, string value)
    {
      // Whitespace-only keys are rejected with ArgumentNullException as well.
      if (string.IsNullOrWhiteSpace(key))
      {
        throw new ArgumentNullException(nameof(key));
      }
      if (value == null)
      {
        throw new ArgumentNullException(nameof(value));
      }

      return PlatformSetAsync(key, value, true);
    }

    /// <inheritdoc/>
    public Task<string> GetAsync(string key)
    {
      if (string.IsNullOrWhiteSpace(key))
      {
        throw new ArgumentNullException(nameof(key));
      }

      return PlatformGetAsync(key);
    }

    protected virtual Task<string> PlatformGetAsync(string key)
    {
      throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task SetAsync(string key, string value)
    {
      if (string.IsNullOrWhiteSpace(key))
      {
        throw new ArgumentNullException(nameof(key));
      }
      if (value == null)
      {
        throw new ArgumentNullException(nameof(value));
      }

      return PlatformSetAsync(key, value, false);
    }

    protected virtual Task PlatformSetAsync(string key, string value, bool isAuthRequired = false)
    {
      throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public bool Remove(string key)
    {
      // No argument checks here. AuthenticationService.ClearToken treats a false result as a
      // failed clear.
      return PlatformRemove(key);
    }

    protected virtual bool PlatformRemove(string key)
    {
      throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public void RemoveAll()
    {
      // Passed through with no checks, like Remove.
      PlatformRemoveAll();
    }

    protected virtual void PlatformRemoveAll()
    {
      throw new NotImplementedException();
    }
  }
}
