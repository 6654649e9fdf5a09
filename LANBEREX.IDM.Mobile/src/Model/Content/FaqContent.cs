/*
 * Extends ContentDocument with a settable Title string.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class FaqContent : ContentDocument
    {
        public string Title { get; set; }
    }
}
