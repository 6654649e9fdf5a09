using System;
using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services.Net
{
    /// <summary>
    /// A connection can report several types at once, so ConnectionTypes is a sequence.
    /// </summary>
    public enum ConnectionType
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public interface IConnectivity
    {
        /// <summary>
        /// Gets a value indicating whether your app has internet access.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets how the network connection is reaching the Internet.
        /// </summary>
        IEnumerable<ConnectionType> ConnectionTypes { get; }

        /// <summary>
        /// Notifies when the the device has connected or disconnected from the Internet.
        /// </summary>
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        /// <summary>
        /// Listed apart from ConnectionTypes; its relation to them is not stated by this interface.
        /// </summary>
        bool IsWifiConnected { get; }
    }
}
