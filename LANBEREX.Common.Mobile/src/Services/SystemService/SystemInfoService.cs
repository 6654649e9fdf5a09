/*
 * Reports device, OS and app-version details, mostly through Xamarin.Essentials, and compares
 * dotted version strings. Subclasses supply the device id and carrier and may change how screen
 * dimensions are filled. The dimensions are cached after the first read.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Services.SystemService
{
  public abstract class SystemInfoService : ISystemInfoService
  {
    /// <summary>
    /// -1 marks "not read yet"; both dimensions are filled together.
    /// </summary>
    protected int _cachedWidth = -1;
    protected int _cachedHeight = -1;

    /// <summary>
    /// Physical device ID
    /// </summary>
    public abstract string GetDeviceId();

    /// <summary>
    /// Telecom Carrier of device
    /// </summary>
    public abstract string GetDeviceCarrier();

    /// <summary>
    /// The first call to either getter fills both values. Later display changes are not reflected.
    /// </summary>
    public int GetDisplayHeightPixels()
    {
      if (_cachedHeight > -1)
      {
        return _cachedHeight;
      }

      UpdateCachedDisplayDimensions();

      return _cachedHeight;
    }

    public int GetDisplayWidthPixels()
    {
      if (_cachedWidth > -1)
      {
        return _cachedWidth;
      }

      UpdateCachedDisplayDimensions();

      return _cachedWidth;
    }

    protected virtual void UpdateCachedDisplayDimensions()
    {
      DisplayInfo display = DeviceDisplay.MainDisplayInfo;
      // Convert.ToInt32 rounds the double to the nearest integer, with ties going to the even
      // number.
      _cachedWidth = Convert.ToInt32(display.Width);
      _cachedHeight = Convert.ToInt32(display.Height);
    }

    public string GetApplicationVersion(bool getOnlyMajorMinorVersion = false)
    {
      string versionString = AppInfo.VersionString;
      if (!getOnlyMajorMinorVersion)
      {
        return versionString;
      }

      // E.g. "1.2.3" becomes "1.2"; a single-part "5" stays "5".
      string[] allParts = versionString.Split('.');
      if (allParts.Length > 1)
      {
        versionString = String.Join(".", allParts.Take(2));
      }

      return versionString;
    }

    public string GetApplicationBuildNumber()
    {
      return AppInfo.BuildString;
    }

    /// <summary>
    /// Returns 1, -1 or 0. Null input counts as "0", e.g. "1.10" vs "1.9" gives 1, and "1.2" vs
    /// "1.2.0" gives 0.
    /// </summary>
    public int CompareVersions(string ver1, string ver2, bool onlyCompareMajorMinor = false)
    {
      ver1 = ver1?.Trim() ?? "0";
      ver2 = ver2?.Trim() ?? "0";

      var delimiter = new char[] { '.' };

      string[] parts1 = ver1.Split(delimiter);
      string[] parts2 = ver2.Split(delimiter);

      int maxParts = Math.Max(parts1.Length, parts2.Length);

      if (onlyCompareMajorMinor && maxParts > 2)
      {
        maxParts = 2;
      }

      int totalValue1 = 0;
      int totalValue2 = 0;

      // The loop returns as soon as the running totals differ, so equal totals so far mean equal
      // parts. A missing part adds nothing.
      for (int i = 0; i < maxParts; ++i)
      {
        if (i < parts1.Length)
        {
          // Non-digits are stripped, so "0-beta" counts as 0. A part with no digits reaches
          // int.Parse as "" and throws FormatException.
          totalValue1 += int.Parse(Regex.Replace(parts1[i], "[^0-9]", ""));
        }
        if (i < parts2.Length)
        {
          totalValue2 += int.Parse(Regex.Replace(parts2[i], "[^0-9]", ""));
        }

        if (totalValue1 > totalValue2)
        {
          return 1;
        }
        if (totalValue1 < totalValue2)
        {
          return -1;
        }
      }

      return 0;
    }

    /// <summary>
    /// Get the phone brand
    /// </summary>
    public string GetDeviceBrand()
    {
      return DeviceInfo.Manufacturer;
    }

    /// <summary>
    /// Get the manufacturer of the device
    /// </summary>
    public string GetDeviceManufacturer()
    {
      return DeviceInfo.Manufacturer;
    }

    public string GetDeviceModel()
    {
      return DeviceInfo.Model;
    }

    public string GetOsName()
    {
      return DeviceInfo.Platform.ToString();
    }

    public string GetOsVersion()
    {
      return DeviceInfo.VersionString;
    }

    public string GetApplicationName()
    {
      return AppInfo.Name;
    }

    public bool IsRunningOnHardware()
    {
      return DeviceInfo.DeviceType == DeviceType.Physical;
    }

    public bool IsAndroidDevice()
    {
      return Device.RuntimePlatform == Device.Android;
    }

    public bool IsIOSDevice()
    {
      return Device.RuntimePlatform == Device.iOS;
    }

    public bool IsOnMainThread()
    {
      return MainThread.IsMainThread;
    }

    public bool IsAppUpgraded(string previousVersion, string currentVersion)
    {
      // A null previous version, such as on a first install, is never an upgrade.
      return previousVersion != null && CompareVersions(previousVersion, currentVersion) < 0;
    }

    public bool GetApplicationFirstRunOnVersion()
    {
      return VersionTracking.IsFirstLaunchForCurrentVersion;
    }

    public string GetApplicationPreviousVersion()
    {
      return VersionTracking.PreviousVersion;
    }

    public void EnableVersionTracking()
    {
      VersionTracking.Track();
    }
  }
}
