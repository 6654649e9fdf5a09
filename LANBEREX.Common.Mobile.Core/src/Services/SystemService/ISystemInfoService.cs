namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	public interface ISystemInfoService
	{
		// device info
		string GetDeviceId();
		string GetDeviceBrand();
		string GetDeviceManufacturer();
		string GetDeviceModel();
		string GetDeviceCarrier();

		int GetDisplayWidthPixels();
		int GetDisplayHeightPixels();

		// application info
		string GetApplicationName();
		/// <summary>
		/// When true, only the major and minor parts of the version are returned.
		/// </summary>
		string GetApplicationVersion(bool getOnlyMajorMinorVersion = false);
		string GetApplicationBuildNumber();

		// os info
		string GetOsName();
		string GetOsVersion();

		// convenience methods
		bool IsAndroidDevice();
		bool IsIOSDevice();
		bool IsRunningOnHardware();
		/// <summary>
		/// Sign convention is not stated here; with the flag set, only major and minor parts are
		/// compared.
		/// </summary>
		int CompareVersions(string v1, string v2, bool onlyCompareMajorAndMinor = false);
		bool IsOnMainThread();
		/// <summary>
		/// Compares the version numbers of the previous version to the current version to determine if the app
		/// has been upgraded.
		/// When used with the UWP version of this class, it will return false because upgrades are not detected
		/// on UWP.
		// Do not call this function twice, because on iOS it is possible that the previous version will not be
		/// returned appropriately after the first call.
		/// </summary>
		/// <param name="previousVersion">Previous app version number</param>
		/// <param name="currentVersion">Current app version number</param>
		/// <returns></returns>
		bool IsAppUpgraded(string previousVersion, string currentVersion);
		string GetApplicationPreviousVersion();
		void EnableVersionTracking();
		bool GetApplicationFirstRunOnVersion();
	}
}
