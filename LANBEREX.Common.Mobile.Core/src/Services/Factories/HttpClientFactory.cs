using System;
using System.Collections.Generic;
using System.Net.Http;

namespace LANBEREX.Common.Mobile.Core.Services.Factories
{
    public class HttpClientFactory: IHttpClientFactory, IDisposable
    {
        #region Constants and Fields

        /// <summary>
        /// Static, so every factory instance shares one client per timeout. Keyed by TotalSeconds,
        /// so 30 s and 30000 ms return the same client.
        /// </summary>
        private static Dictionary<double, HttpClient> _httpClients = new Dictionary<double, HttpClient>();

        private static readonly object _httpClientsLock = new object();
        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Build new instance of HttpClient
        /// </summary>
        /// <returns>HttpClient</returns>
        public HttpClient BuildHttpClient()
        {
            return new HttpClient();
        }

        /// <summary>
        ///     Get or build new instance based on timeout parameter.
        ///     If timeout is set to default - it will give a client with 100-second timeout
        /// </summary>
        /// <param name="timeout">timeout value or default</param>
        /// <returns>HttpClient</returns>
        public HttpClient GetHttpClient(TimeSpan? timeout = default(TimeSpan?))
        {
            if (!timeout.HasValue)
            {
                // No timeout means 100 seconds.
                timeout = TimeSpan.FromSeconds(100);
            }

            lock (_httpClientsLock)
            {
                if (_httpClients.ContainsKey(timeout.Value.TotalSeconds))
                {
                    return _httpClients[timeout.Value.TotalSeconds];
                }
            
                HttpClient client = BuildHttpClient();
                client.Timeout = (TimeSpan) timeout;
                _httpClients.Add(timeout.Value.TotalSeconds, client);

                return client;
            }
        }

        /// <summary>
        /// Disposes the shared static clients, which affects every factory instance.
        /// </summary>
        public void Dispose()
        {
            lock (_httpClientsLock)
            {
                if (_httpClients != null)
                {
                    foreach (var item in _httpClients)
                    {
                        item.Value.Dispose();
                    }

                    _httpClients.Clear();
                }
            }
        }
        #endregion
    }
}
