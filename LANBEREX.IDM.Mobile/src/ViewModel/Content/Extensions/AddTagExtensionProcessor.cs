using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using static LANBEREX.Docstore.Models.IdmUser;

using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    /// <summary>
    /// Evaluates Extensions that have an Action of type "addtags".
    /// The node on which these extensions are defined must have tags defined, as these are the
    /// ones to be added.
    /// 
    /// </summary>
    public class AddTagExtensionProcessor : BaseExtensionProcessor<Tag>
    {
        public const string Priority = "Priority";
        public override string ActionKey
        {
            get { return "addtags"; }
        }

        public AddTagExtensionProcessor()
        {

        }

        /// <summary>
        /// Only DynamicChoice nodes queue tags; a Dialog returns null silently, and any other node
        /// type is logged as an error and also returns null.
        /// </summary>
        public override async Task<JObject> EnqueueExtensionTask(BaseWorkflowNode node, Extension extension, WorkflowModelState state)
        {
            var dchoice = node as DynamicChoice;
            if (dchoice == null)
            {
                var dialog = node as Dialog;
                if (dialog == null)
                {
                    errorHandler.LogError(this, "Failed to add tags.  Node is of Unsupported type (" + node.GetType()?.ToString() + ")");
                }
                return null;
            }
            var tags = dchoice?.Tags;

            return await EnqueueExtensionTask(extension, new ExtensionArguments { Tags = tags });
        }

        public override async Task<JObject> EnqueueExtensionTask(Extension extension, ExtensionArguments args)
        {
            // Without tags nothing is queued, but the base JObject is still returned.
            if (args != null && args.Tags != null && args.Tags.Count > 0)
            {
                var priorityString = extension.GetValueString(Priority)?.ToLower();
                // Priority falls back to 1 when absent; when present but unparsable, TryParse
                // leaves it at 0.
                float priority = 1; // Default to minimum expected value
                if (priorityString != null)
                {
                    float.TryParse(priorityString, out priority);
                }
                foreach (var dtag in args.Tags)
                {
                    var tag = new Tag(dtag.TagType, dtag.Name, priority);
                    AddQueuedValue(tag);
                }
            }
            return await base.EnqueueExtensionTask(extension, args);
        }

        public override async Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            // All queued tags go to the profile in one call, then each is mirrored as a user
            // attribute keyed by tag type with the tag value.
            var tags = GetAllQueuedValues();
            if (tags != null && tags.Any())
            {
                await userProfileService.AddUserProfileTags(tags);
                configBuilder.AddUserAttributes(tags.Select(t => new KeyValuePair<string, string>(t.Type, t.Value)).ToList());
            }
            return;
        }

        /// <summary>
        /// Preselects the choices with actionable extensions whose tags all
        /// already exist in the user's profile, if the user's profile has tags
        /// </summary>
        /// <param name="state">The state whose dialog contains the choices</param>
        /// <param name="actionableExtensions">Actionable Extensions handled by this processor</param>
        /// <returns>Returns the state with the updated selected choices</returns>
        public override async Task<WorkflowModelState> PreprocessWorkflowState(WorkflowModelState state, List<Extension> actionableExtensions)
        {
            // Preselection needs choices, at least one actionable extension and a profile with
            // tags; otherwise the state is returned untouched.
            if (state?.Dialog?.Choices != null && actionableExtensions != null && actionableExtensions.Any())
            {
                var userProfile = await userProfileService.GetUserDoc();
                var usertags = userProfile?.Tags;
                if (usertags != null)
                {
                    var actionableExtDictionary = new Dictionary<string, Extension>();
                    foreach (var ext in actionableExtensions)
                    {
                        // Add throws on a duplicate extension id, so actionable extensions must
                        // have unique ids.
                        actionableExtDictionary.Add(ext.Id, ext);

                    }
                    // A choice qualifies when it has tags and every tag's type and name pair is
                    // already among the user's tags, e.g. a tag of type "goal" named "sleep" needs
                    // a user tag with Type "goal" and Value "sleep".
                    var choices = state.Dialog.Choices.Where(choice => 
                        choice.Tags != null && choice.Tags.Any() &&
                        (choice.Extensions?.Where(exId => actionableExtDictionary.ContainsKey(exId))?.Select(exId => actionableExtDictionary[exId])?.Any() ?? false) &&
                            // choice only contains tags where the user already has the corresponding type + value in its taglist
                            choice.Tags.All(tag => usertags.Any(utag => (utag.Value == tag.Name) && (utag.Type == tag.TagType))));
                    if (choices != null && choices.Any())
                    {
                        // filter out the choices that are already in the Selected Choice list;  This would prevent the user
                        // from unselecting the choice    
                        IEnumerable<DynamicChoice> additionalChoices = null;
                        if (state.SelectedChoices != null)
                        {
                            var alreadySelectedIds = state.SelectedChoices.Select(arg => arg.ContentId).ToList();
                            additionalChoices = choices.Where(choice => !(alreadySelectedIds.Contains(choice.ContentId)));
                        }
                        else
                        {
                            additionalChoices = choices;
                        }
                        
                        // Still have choices to add?
                        if (additionalChoices != null && additionalChoices.Any())
                        {
                            if (state.SelectedChoices == null)
                            {
                                state.SelectedChoices = new System.Collections.ObjectModel.ObservableCollection<DynamicChoice>();
                            }
                            foreach (var choice in additionalChoices)
                            {
                                // Skip choices whose first tag is a program topic
                                // so people don't pick career tags
                                if (choice.Tags.Any())
                                {                                    
                                    // Only the first tag's type is checked; one with type
                                    // "programtopic" keeps the whole choice unselected.
                                    if (!(choice.Tags.FirstOrDefault().TagType.Equals("programtopic")))
                                    {
                                        state.SelectedChoices.Add(choice);
                                    }
                                }
                                else
                                {
                                    state.SelectedChoices.Add(choice);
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
