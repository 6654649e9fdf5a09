using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Content.Helpers;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Config;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Typed wrapper over the untyped queue; GetAllQueuedValues casts every entry, so only values
    /// of type T may be queued.
    /// </summary>
    public class BaseExtensionProcessor<T> : BaseExtensionProcessor
    {
        protected void AddQueuedValue(T value)
        {
            queuedValues.Add(value);

        }
        protected List<T> GetAllQueuedValues()
        {
            return queuedValues?.Cast<T>().ToList();
        }
    }


    /// <summary>
    /// Base processor: extensions are first queued per node, then ExecuteQueue acts on everything
    /// queued, and ResetQueue clears it between runs.
    /// </summary>
    public class BaseExtensionProcessor: IExtensionProcessor
    {
        public const string ACTION = "Action";
 
        /// <summary>
        /// Each subclass must override this; IsActionableExtension reads it, so the base
        /// implementation throws there.
        /// </summary>
        public virtual string ActionKey
        {
            get { throw new NotImplementedException("Child classes must override ActionKey"); }
        }

        /// <summary>
        /// Services are located on every access rather than cached.
        /// </summary>
        protected IIdmUserProfileService userProfileService => IoCRegistry.Locate<IIdmUserProfileService>(true);
        protected IConfigBuilder configBuilder => IoCRegistry.Locate<IConfigBuilder>(true);
        protected IRepositoryService repo => IoCRegistry.Locate<IRepositoryService>(true);
        protected IErrorHandler errorHandler => IoCRegistry.Locate<IErrorHandler>(true);

        /// <summary>
        /// List that holds the values of extensions added during 
        /// the EnqueueExtensionTask method.  Processors can add
        /// anything to this list that they expect to act on when
        /// the ExecuteQueue method is called
        /// </summary>
        public List<Object> QueuedValues 
        {
            get 
            {
                return queuedValues;
            }
            set
            {
                queuedValues = value;
            }
        }

        protected List<Object> queuedValues = new List<object>();

        public BaseExtensionProcessor()
        {
        }
        public virtual async Task<JObject> EnqueueExtensionTask(BaseWorkflowNode node, Extension extension, WorkflowModelState state)
        {
            
            // By Default, just returns the JObject built from the extension.  Subclasses
            // can implement more specific behavior, such as putting in the node id, and etc.
            return await EnqueueExtensionTask(extension, null);
        }

        public virtual async Task<JObject> EnqueueExtensionTask(Extension extension, ExtensionArguments args)
        {
            // By Default, returns a JObject with the extension id, its content context id
            // and its values.  Subclasses can implement more specific behavior.
            var jObject = new JObject();

            // Add throws if an extension value key is "Id" or "ContentContextId", or if two value
            // keys repeat.
            jObject.Add("Id", extension.Id);
            jObject.Add("ContentContextId", extension.ContentContextId);
            if (extension.Value != null)
            {
                foreach (var val in extension.Value)
                {
                    jObject.Add(val.Key, val.Value);
                }
            }
            return jObject;
        }

        public virtual async Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            return;
        }

        public virtual async Task ResetQueue()
        {
            if (queuedValues == null)
            {

                QueuedValues = new List<object>();
            }
            else
            { 
                QueuedValues.Clear();
            }
        }

        /// <summary>
        /// Checks to see if a given extension has an Action value the processor
        /// is responsible for
        /// </summary>
        /// <param name="extension">Extension to check</param>
        /// <returns>True if this processor is responsible for the given Extension</returns>
        public virtual bool IsActionableExtension(Extension extension)
        {
            // Matching ignores case, so "AddTags" and "addtags" both select the addtags processor.
            var action = extension.GetValueString(ACTION)?.ToLower();
            return (String.Equals(ActionKey.ToLower(), action?.ToLower()));
        }

        /// <summary>
        /// Passes through the given state unchanged
        /// </summary>
        /// <param name="state">Workflow model state to be processed</param>
        /// <param name="actionableExtensions">List of extensions on the given state actionable by this processor</param>
        /// <returns>Unchanged state</returns>
        public virtual async Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state, List<Extension> actionableExtensions)
        {
            return state;
        }

        /// <summary>
        /// The extension's own content context wins; the node's is the fallback.
        /// </summary>
        protected static string GetContentContext(BaseWorkflowNode node, Extension extension)
        {
            return (extension?.ContentContextId ?? node.ContentContextId);
        }

    }

}
