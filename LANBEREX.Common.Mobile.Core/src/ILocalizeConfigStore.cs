/*
 * Contract to read a LocalizeConfig and to store one back.
 */
namespace LANBEREX.Common.Mobile.Core
{

	public interface ILocalizeConfigStore
	{
		LocalizeConfig GetConfig();
		void SetConfig(LocalizeConfig config);
	}
}
