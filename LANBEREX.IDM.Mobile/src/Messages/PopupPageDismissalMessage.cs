/*
 * Wraps a single PageName string in a settable property, with no behavior.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class PopupPageDismissalMessage
    {
        public string PageName { get; set; }
    }
}
