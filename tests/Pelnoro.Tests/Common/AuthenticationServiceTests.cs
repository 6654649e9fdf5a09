/*
 * Checks that clearing the auth token removes the token's key from secure storage, using an
 * in-memory dictionary as that storage. A second clear, when the key is already gone, throws a
 * token-clear failure and keeps the token. A null key name is refused.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.Auth.Exceptions;
using LANBEREX.Common.Mobile.Core.Services.Auth.Logging;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Services.Auth;
using Xunit;

namespace Pelnoro.Tests.Common
{
    public class AuthenticationServiceTests
    {
        /// <summary>
        /// GetAsync gives null for a missing key, and Remove returns false when the key was not
        /// present.
        /// </summary>
        class MemoryStorage : ISecureStorageService
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
            public Task SetAsyncWithAuth(string key, string value) => SetAsync(key, value);
            public Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
            public bool Remove(string key) => Values.Remove(key);
            public void RemoveAll() => Values.Clear();
        }

        [Fact]
        public async Task ClearingTheTokenRemovesItFromStorageAndAFailedRemoveKeepsIt()
        {
            var storage = new MemoryStorage();
            await storage.SetAsync("BdAuthClient.Token", "{}");
            var service = new AuthenticationService("BdAuthClient.Token") { AuthToken = new AuthToken() };

            // Removes the key the service was built with, here "BdAuthClient.Token".
            service.ClearToken(storage);
            Assert.Null(service.AuthToken);
            Assert.Empty(storage.Values);

            service.AuthToken = new AuthToken();
            // The key is already gone, so Remove returns false and the service throws with
            // TokenClearFailed.
            var failure = Assert.Throws<AuthenticationException>(() => service.ClearToken(storage));
            Assert.Equal(Errors.Auth.TokenClearFailed, failure.InnerType);
            // After a failed clear, the in-memory token is kept.
            Assert.NotNull(service.AuthToken);
            // A service built without a key name throws ArgumentException on clear.
            Assert.Throws<ArgumentException>(() => new AuthenticationService(null).ClearToken(storage));
        }
    }
}
