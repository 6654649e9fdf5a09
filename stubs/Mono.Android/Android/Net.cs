// Stand-in for Mono.Android's Android.Net connectivity API: the headless phone has one network,
// Wi-Fi with internet access, that a host can switch off and on (ConnectivityManager.WifiConnected);
// the default-network callbacks hear of it on the main loop.
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string ConnectivityService = "connectivity";
    }
}

namespace Android.Net
{
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3
    }

    public enum NetCapability
    {
        Internet = 12
    }

    public sealed class Network : Java.Lang.Object
    {
        internal Network(TransportType transport)
        {
            Capabilities = new NetworkCapabilities(transport);
        }

        internal NetworkCapabilities Capabilities { get; }
    }

    public sealed class NetworkCapabilities : Java.Lang.Object
    {
        readonly TransportType _transport;

        internal NetworkCapabilities(TransportType transport)
        {
            _transport = transport;
        }

        public bool HasTransport(TransportType transportType) => transportType == _transport;

        /// <summary>The phone's one network reaches the internet.</summary>
        public bool HasCapability(NetCapability capability) => capability == NetCapability.Internet;
    }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        internal static ConnectivityManager System { get; } = new ConnectivityManager();

        readonly Network _wifi = new Network(TransportType.Wifi);
        readonly List<NetworkCallback> _callbacks = new List<NetworkCallback>();
        bool _wifiConnected = true;

        ConnectivityManager()
        {
        }

        /// <summary>
        /// Stand-in only: whether the phone is on its Wi-Fi network (at first it is); a host switches
        /// it, and the default-network callbacks hear that the network is lost or available.
        /// </summary>
        public bool WifiConnected
        {
            get => _wifiConnected;
            set
            {
                if (_wifiConnected == value)
                    return;
                _wifiConnected = value;
                List<NetworkCallback> callbacks;
                lock (_callbacks)
                    callbacks = _callbacks.ToList();
                foreach (var callback in callbacks)
                    Looper.MainLooper.Post(() =>
                    {
                        if (value)
                            callback.OnAvailable(_wifi);
                        else
                            callback.OnLost(_wifi);
                    });
            }
        }

        public Network ActiveNetwork => _wifiConnected ? _wifi : null;

        public Network[] GetAllNetworks() => _wifiConnected ? new[] { _wifi } : new Network[0];

        public NetworkCapabilities GetNetworkCapabilities(Network network) => network?.Capabilities;

        public void RegisterDefaultNetworkCallback(NetworkCallback networkCallback)
        {
            lock (_callbacks)
                _callbacks.Add(networkCallback);
        }

        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            lock (_callbacks)
                _callbacks.Remove(networkCallback);
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnLost(Network network)
            {
            }
        }
    }
}
