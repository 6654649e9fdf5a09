/*
 * Device form factors, with notched iPhones kept apart from other iPhones.
 */
namespace LANBEREX.IDM.Mobile.Enums
{
    public enum PhoneType
    {
        UNKNOWN,
        ANDROID,
        IPHONE,
        IPHONE_NOTCH
    }
}
