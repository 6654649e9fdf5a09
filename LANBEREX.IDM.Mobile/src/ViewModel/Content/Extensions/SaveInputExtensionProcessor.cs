/*
 * Handles "saveinput" workflow extensions, which tie a choice's typed input to a dotted binding
 * such as "IdmUser.NickName". On enqueue, a DynamicChoice's InputValue becomes a queued
 * user-profile update task, and ExecuteQueue awaits all queued tasks together.
 * PreprocessWorkflowState works in the opposite direction: it reads the current value from the
 * user document and pre-fills the matching choices in the state's SelectedChoices.
 * InputBindingInfo splits a binding into a root type name and a property path. Only bindings
 * listed in bindingWhiteList are processed in either direction.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public class SaveInputExtensionProcessor : BaseExtensionProcessor<Task>
    {
        public override string ActionKey => "saveinput";

        /// <summary>
        /// Parses an extension's "Binding" value. Setting Binding recomputes FullPath, so the two
        /// always stay in sync.
        /// </summary>
        class InputBindingInfo
        {
            #region Private Dependencies

            private string _binding;
            private string[] _fullPath;

            #endregion
            #region Easy Access Private Properties

            /// <summary>
            /// Resolved from the container on each access rather than stored.
            /// </summary>
            IIdmUserProfileService userProfileService => IoCRegistry.Locate<IIdmUserProfileService>();

            #endregion
            #region Constructors

            public InputBindingInfo(Docstore.Content.Extension extension)
            {
                this.Binding = extension?.GetValueString("Binding");
            }

            #endregion
            #region Public Properties

            public String Binding
            {
                get => _binding;
                set
                {
                    _binding = value;
                    // "IdmUser.NickName" splits into ["IdmUser", "NickName"]. A null binding
                    // leaves FullPath null.
                    this.FullPath = _binding?.Split('.');
                }
            }

            public string[] FullPath { get => _fullPath; protected set => _fullPath = value; }

            #endregion
            #region Public Methods

            public Type GetTargetType()
            {
                if (this.FullPath == null || this.FullPath.Length < 1) return null;
                var target = typeof(IdmUser);
                // The comparison ignores case, so "idmuser.x" also resolves to IdmUser. IdmUser is
                // the only root recognised; any other root returns null.
                if (this.FullPath[0].ToLower() == target.Name.ToLower())
                {
                    return target;
                }
                return null;
            }

            /// <summary>
            /// Attempts to fetch the target object of this binding
            /// </summary>
            /// <returns></returns>
            public async Task<object> GetTargetObject()
            {
                var targetType = this.GetTargetType();
                return await this.GetTargetObject(targetType);
            }

            /// <summary>
            /// Attempts to fetch the target object of this binding
            /// </summary>
            /// <returns></returns>
            public async Task<object> GetTargetObject(Type targetType)
            {
                // Returns null for any other type, including a null targetType, which
                // GetTargetType gives for an unknown root.
                if (targetType == typeof(IdmUser))
                {
                    return await this.userProfileService.GetUserDoc();
                }
                return null;
            }

            /// <summary>
            /// Returns the path to the target property relative to its root object
            /// </summary>
            /// <returns></returns>
            public string[] GetTargetPath()
            {
                if (_fullPath == null) return null;
                // A binding with only a root, such as "IdmUser", gives an empty path rather than
                // null. "IdmUser.NickName" gives ["NickName"].
                if (_fullPath.Length < 2) return new string[] { };
                return _fullPath.Skip(1).ToArray();
            }

            #endregion
        }
        /// <summary>
        /// Set of bindings that are allowed to be processed on save
        /// </summary>
        readonly String[] bindingWhiteList = new string[] { "IdmUser.NickName" };

        public SaveInputExtensionProcessor() { }

        public async override Task<JObject> EnqueueExtensionTask(BaseWorkflowNode node, Docstore.Content.Extension extension, WorkflowModelState state)
        {
            // Only DynamicChoice nodes carry an InputValue. Any other node is logged and yields
            // null without calling the base processor.
            if (!(node is DynamicChoice choice))
            {
                this.errorHandler.LogError(this, $"Failed to save input.  Node is of Unsupported type ({node.GetType().ToString()})");
                return null;
            }

            var BindingInfo = new InputBindingInfo(extension);

            // BindingInfo itself is never null here. Binding is null when the extension is null or
            // has no "Binding" value.
            if (BindingInfo?.Binding == null)
            {
                this.errorHandler.LogError(this, "Failed to save input.  Binding is null");
                return null;
            }

            // The match is exact and case-sensitive. A binding such as "idmuser.NickName" is
            // rejected here, even though GetTargetType would accept it.
            if (!bindingWhiteList.Contains(BindingInfo.Binding))
            {
                this.errorHandler.LogError(this, $"Failed to save input.  Illegal Binding ({BindingInfo.Binding})");
                return null;
            }

            // Guards against whitelist entries that have no property segment after the root.
            if (BindingInfo.FullPath == null || BindingInfo.FullPath.Length < 2)
            {
                this.errorHandler.LogError(this, $"Failed to save input.  Malformed Binding ({BindingInfo.Binding})");
                return null;
            }

            var InputValue = choice.InputValue;
            if (BindingInfo.GetTargetType() == typeof(IdmUser))
            {
                var TargetPath = BindingInfo.GetTargetPath();
                // The property name is matched case-sensitively. An unrecognised path queues
                // nothing but still falls through to the base call.
                switch (TargetPath)
                {
                    case var path when path != null && path.Length>0 && path[0] == "NickName":
                        var onSave = this.userProfileService.UpdateNickName(InputValue);
                        // The returned task is kept until ExecuteQueue awaits it together with any
                        // others.
                        this.AddQueuedValue(onSave);
                        break;
                }
            }
            return await base.EnqueueExtensionTask(node, extension, state);
        }

        public async override Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            var queue = this.GetAllQueuedValues();
            if (queue != null && queue.Any())
            {
                // Task.WhenAll waits for every queued task. If any of them failed, the await
                // rethrows an exception after all have finished.
                await Task.WhenAll(queue);
            }
        }

        public async override Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state, List<Docstore.Content.Extension> actionableExtensions)
        {
            // Nothing to pre-fill without dialog choices or extensions, so the state is returned
            // untouched.
            if (state?.Dialog?.Choices == null || actionableExtensions == null || !actionableExtensions.Any())
            {
                return state;
            }

            foreach (var ex in actionableExtensions)
            {
                var bindingInfo = new InputBindingInfo(ex);

                // Unlike enqueueing, a malformed path is not rejected here. The path switch below
                // null-checks and length-checks it instead.
                if (!bindingWhiteList.Contains(bindingInfo.Binding))
                {
                    this.errorHandler.LogError(this, $"Failed to pre-process saved input.  Illegal Binding ({bindingInfo.Binding})");
                    continue;
                }

                // The user document is fetched once for each whitelisted extension.
                var targetObj = await bindingInfo.GetTargetObject();
                if (targetObj != null)
                {
                    string value = null;
                    // Matches on the exact runtime type, so only IdmUser objects are read.
                    switch (targetObj.GetType())
                    {
                        case Type t when t == typeof(IdmUser):
                                var user = (targetObj as IdmUser);
                                var path = bindingInfo.GetTargetPath();
                                switch (path)
                                {
                                    case var p when p!=null && p.Length>0 && p[0] =="NickName":
                                        value = user.NickName;
                                        break;
                                }
                            break;
                    }


                    /**
                    * Roll through the current set of choices
                    */
                    if (value != null)
                    {
                        // A choice is pre-filled only when its Extensions list contains this
                        // extension's Id.
                        if (state.Dialog?.Choices != null)
                        {
                            foreach (var choice in state.Dialog.Choices)
                            {
                                if (choice.Extensions != null)
                                {
                                    var matchFound = choice.Extensions.Any(exId => exId == ex.Id);
                                    if (matchFound)
                                    {
                                        // Created on demand so pre-filled choices have somewhere
                                        // to go on a fresh state.
                                        if (state.SelectedChoices == null) state.SelectedChoices = new System.Collections.ObjectModel.ObservableCollection<DynamicChoice>();
                                        // Matching by ContentId means a choice that is already
                                        // selected gets its value overwritten rather than being
                                        // added a second time.
                                        var existingChoice = state.SelectedChoices.FirstOrDefault(c => c.ContentId == choice.ContentId);
                                        if (existingChoice != null)
                                        {
                                            var index = state.SelectedChoices.IndexOf(existingChoice);
                                            state.SelectedChoices[index].InputValue = value;

                                        }
                                        else
                                        {
                                            // The dialog's own choice object is changed and added
                                            // here, so the same instance sits in both
                                            // Dialog.Choices and SelectedChoices.
                                            choice.InputValue = value;
                                            state.SelectedChoices.Add(choice);
                                        }


                                    }
                                }
                            }
                        }

                    }
                }

            }

            return state;
        }

    }
}
