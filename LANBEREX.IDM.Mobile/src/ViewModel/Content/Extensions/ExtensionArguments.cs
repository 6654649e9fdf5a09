using System.Collections.Generic;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Extension arguments for when running an extension outside of the workflow.
    /// </summary>
    public class ExtensionArguments
    {
        private string _contentContentId = null;

        /// <summary>
        /// Gets or sets the content ContentId for extensions that use the content ContentId
        /// </summary>
        public string ContentContextId
        {
            get
            {
                // The id is read by reflection from a property named ContentContextId on the
                // parent model. It is cached only when the lookup returns non-null, so a null
                // result is looked up again on every get.
                if (_contentContentId == null && ParentModel != null)
                {
                    // If it's not specifically set on purpose, let's try pulling it from ParentModel
                    var prop = ParentModel.GetType().GetProperty("ContentContextId");
                    if (prop != null)
                    {
                        // The cast throws if the parent model's ContentContextId property is not a
                        // string.
                        _contentContentId = (string)prop.GetValue(ParentModel);
                    }
                }
                return _contentContentId;
            }
            set
            {
                _contentContentId = value;
            }
        }

        private List<ContentTag> _tags;

        /// <summary>
        /// Tags associated with the extension.
        /// </summary>
        public List<ContentTag> Tags
        {
            get
            {
                if (_tags == null && ParentModel != null)
                {
                    // The parent's Tags list is shared by reference rather than copied, so changes
                    // to this list show up on the parent model.
                    _tags = ParentModel.Tags;
                }
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        /// <summary>
        /// Value data associated with the extension
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the parent model we're executing with the extension.
        /// </summary>
        public ContentDocument ParentModel { get; set; }
    }
}
