/*
 * Wraps one ContentType string in a settable property, with no behavior.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadSavedContentCategoryMessage
    {
        public string ContentType { get; set; }
    }
}
