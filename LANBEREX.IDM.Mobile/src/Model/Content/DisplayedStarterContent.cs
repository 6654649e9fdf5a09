/*
 * Attaches a payload of any type T to a DisplayedContent entry.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class DisplayedStarterContent<T> : DisplayedContent
    {
        public T StarterContent { get; set; }
    }
}
