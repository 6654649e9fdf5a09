/*
 * Logged data kinds: blood glucose, insulin and step counts.
 */
namespace LANBEREX.IDM.Mobile.Enums
{
	public enum LogDataType
    {
        BLOOD_GLUCOSE,
        INSULIN,
        STEPS
    }
}
