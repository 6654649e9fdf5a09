using LANBEREX.Docstore.Content;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    /// <summary>
    /// A content item prepared for display, possibly holding nested child items.
    /// </summary>
    public interface IDisplayedContent
    {
        string Id { get; set; }

        string Headline { get; set; }

        ContentItem ContentItem { get; set; }

        ContentTypeInfo TypeInfo { get; set; }

        bool CanBeDisplayed { get; set; }

        /// <summary>
        /// Indicate if the content is to be nested or displayed as parent
        /// </summary>
        bool IsNestedContent { get; set; }

        /// <summary>
        /// Callers check this before calling GetNestedContent.
        /// </summary>
        bool HasNestedContent();

        IEnumerable<IDisplayedContent> GetNestedContent();

        void SetNestedContent(IEnumerable<IDisplayedContent> nestedContent);
    }
}
