using System;
namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Dummy Processor used to catch extensions that have no action value.
    /// These usually just use the combination of Action and Value to apply
    /// to the node for the UI to execute
    /// </summary>
    public class DefaultExtensionProcessor : BaseExtensionProcessor
    {
        /// <summary>
        /// The empty action key is never compared here because IsActionableExtension is overridden.
        /// </summary>
        public override string ActionKey
        {
            get { return ""; }
        }
        public DefaultExtensionProcessor()
        {
        }

        /// <summary>
        /// Claims every non-null extension, whatever its Action value.
        /// </summary>
        public override bool IsActionableExtension(LANBEREX.Docstore.Content.Extension extension)
        {
            return extension != null;
        }
    }
}
