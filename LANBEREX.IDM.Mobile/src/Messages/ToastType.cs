/*
 * Toast variants: saved, deleted, or a custom message.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public enum ToastType
    {
        Saved,
        Deleted,
        Custom
    }
}
