/*
 * Wraps the platform connectivity API: it reports whether internet access is available and which
 * connection profiles are active, and re-raises platform changes as the core event type. Change
 * handling maps platform enum values to the core enums by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Common.Mobile.Core.Services.Net;
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Services.Net
{
  public class ConnectivityService: IConnectivity
  {
    public ConnectivityService()
    {
      Connectivity.ConnectivityChanged += Current_ConnectivityChanged;
    }

    /// <summary>
    /// Only full Internet access counts; Local or constrained access reports false.
    /// </summary>
    public bool IsConnected => Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;

    public IEnumerable<ConnectionProfile> ConnectionTypes => Connectivity.ConnectionProfiles;

    IEnumerable<ConnectionType> IConnectivity.ConnectionTypes => throw new NotImplementedException();

    /// <summary>
    /// Set while a change is being handled; a change raised during that handling is dropped, not
    /// queued.
    /// </summary>
    bool onChangedExecuting = false;

    public event EventHandler<Core.Services.Net.ConnectivityChangedEventArgs> ConnectivityChanged;

    private void Current_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
    {
      if (onChangedExecuting == true)
      {
        return;
      }

      onChangedExecuting = true;
      try
      {
        if (ConnectivityChanged != null)
        {
          // Mapping is by enum name, case-insensitive. A name missing from the core enum makes
          // Enum.Parse throw, and the finally still resets the flag.
          Core.Services.Net.NetworkAccess access = ParseEnum<Core.Services.Net.NetworkAccess>(e.NetworkAccess.ToString());
          List<ConnectionType> connectionTypes = new List<ConnectionType>();
          foreach (ConnectionProfile profile in e.ConnectionProfiles)
          {
            connectionTypes.Add(ParseEnum<ConnectionType>(profile.ToString()));
          }

          Core.Services.Net.ConnectivityChangedEventArgs connectivityEventArgs = new Core.Services.Net.ConnectivityChangedEventArgs(access, connectionTypes);
          ConnectivityChanged(this, connectivityEventArgs);
        }
      }
      finally
      {
        onChangedExecuting = false;
      }
    }

    private static T ParseEnum<T>(string value)
    {
      return (T)Enum.Parse(typeof(T), value, ignoreCase: true);
    }

    public bool IsWifiConnected
    {
      get
      {
        // True when any active profile is WiFi.
        return (ConnectionTypes.Contains(ConnectionProfile.WiFi));
      }
    }
  }
}
