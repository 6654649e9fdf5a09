/*
 * Reasons an analytics session starts, passed to CreateSession.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Analytics
{
	public enum AnalyticsSessionType
	{
		ApplicationLaunch,
		ApplicationRestart,
		ApplicationBackground,
		UserLogout
	}
}
