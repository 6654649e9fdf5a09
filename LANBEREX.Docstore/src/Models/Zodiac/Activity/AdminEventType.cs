/*
 * Administrative activity events; PinChanged is the only member and has value 0.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
	public enum AdminEventType
	{
		PinChanged
	}
}
