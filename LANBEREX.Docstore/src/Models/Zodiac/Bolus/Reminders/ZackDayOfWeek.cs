/*
 * Day-of-week bit flags from Mon 0x01 to Sun 0x40, combined by OR. For example, Mon | Wed is 0x05,
 * and All is 0x7F with all seven bits set.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Bolus.Reminders
{
	public enum ZackDayOfWeek
	{
		None = 0x0,
		Mon = 0x01,
		Tue = 0x02,
		Wed = 0x04,
		Thu = 0x08,
		Fri = 0x10,
		Sat = 0x20,
		Sun = 0x40,
		All = 0x7F
	}
}
