using System.Collections.Generic;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    /// <summary>
    /// Base of the content items prepared for display; nested items are held as they are set.
    /// </summary>
    public class DisplayedContent : IDisplayedContent
    {
        private List<IDisplayedContent> nestedContent;

        public string Id { get; set; }

        public string Headline { get; set; }

        public ContentItem ContentItem { get; set; }

        public ContentTypeInfo TypeInfo { get; set; }

        /// <summary>
        /// True unless a selector makes the item only a holder of nested content.
        /// </summary>
        public bool CanBeDisplayed { get; set; } = true;

        public bool IsNestedContent { get; set; }

        public bool HasNestedContent()
        {
            return nestedContent != null && nestedContent.Count > 0;
        }

        public IEnumerable<IDisplayedContent> GetNestedContent()
        {
            return nestedContent;
        }

        public void SetNestedContent(IEnumerable<IDisplayedContent> nestedContent)
        {
            this.nestedContent = nestedContent == null ? null : new List<IDisplayedContent>(nestedContent);
        }

        /// <summary>
        /// Two displayed items are equal when their Id and Headline are.
        /// </summary>
        public bool Equals(DisplayedContent other)
        {
            return other != null && Id == other.Id && Headline == other.Headline;
        }
    }
}
