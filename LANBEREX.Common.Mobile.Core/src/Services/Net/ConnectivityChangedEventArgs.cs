/*
 * Carries what a connectivity change reported: the access level and the connection types.
 * IsConnected is true only for Internet access; any other level counts as not connected.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services.Net
{
    /// <summary>
    /// Raised by IConnectivity.ConnectivityChanged; connected means Internet access.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionType> connectionTypes)
        {
            NetworkAccess = access;
            // The sequence is kept as passed, so a lazy sequence is enumerated again on each read.
            ConnectionTypes = connectionTypes;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionType> ConnectionTypes { get; }

        public bool IsConnected => NetworkAccess == NetworkAccess.Internet;
    }
}
