using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Services.Content;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Result data from the invocation of the content extensions
    /// </summary>
    public class ExtensionProcessorResult
    {
        /// <summary>
        /// Payloads sent back from extension processors
        /// </summary>
        public List<ContentSelectionPayload> ReturnPayloads { get; set; }
        /// <summary>
        /// If anything changed the flow state, this will be non-null
        /// </summary>
        public WorkflowModelState ModifiedState { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExtensionProcessorResult()
        {
        }
    }
}
