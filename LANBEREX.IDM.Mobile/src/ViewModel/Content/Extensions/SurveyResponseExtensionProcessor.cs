/*
 * Handles "savesurvey" extensions by collecting one SurveyResponseEntry for each answered question
 * and writing them in a batch. EnqueueExtensionTask builds an entry from the extension's "Answers"
 * array, falling back to the choice's input or plain text, and adds the quiz and dialog ids and
 * the prompt from the state. ExecuteQueue loads or creates the user's SurveyResponse under the id
 * that SurveyResponse.CreateId builds from the user and the current time. It then appends every
 * queued entry and saves once.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public class SurveyResponseExtensionProcessor : BaseExtensionProcessor<SurveyResponseEntry>
    {
        public override string ActionKey => "savesurvey";

        public SurveyResponseExtensionProcessor() { }

        public async override Task<JObject> EnqueueExtensionTask(BaseWorkflowNode node, LANBEREX.Docstore.Content.Extension extension, WorkflowModelState state)
        {
            List<string> answers = new List<string>();

            try
            {
                // An "Answers" value that is missing or not an array leaves the list empty. Any
                // exception here is swallowed, so the fallbacks below still apply.
                if (extension?.Value?.GetValue("Answers") is JArray answerList)
                {
                    foreach (var item in answerList)
                    {
                        // Null items are skipped, and each remaining token is stored as its
                        // ToString text.
                        if (item != null) answers.Add(item.ToString());
                    }
                    
                }
            }
            catch(Exception) { }

            /**
             * Though DynamicChoices will contain the InputValue in the Answers field above, we'll add this as a fallback
             */
            if (node is DynamicChoice inputChoice)
            {

                // InputValue takes priority. PlainText is used only when neither "Answers" nor
                // InputValue supplied anything.
                if (answers.Count==0 && inputChoice?.InputValue != null) answers.Add(inputChoice.InputValue);
                if (answers.Count == 0 && inputChoice?.PlainText != null) answers.Add(inputChoice.PlainText);
            }

            /**
             * Build a response entry
             */
            var EntryObject = new SurveyResponseEntry()
            {
                GroupId = state.DisplayedQuiz?.Workflow?.ContentId,
                QuestionId = state.Dialog?.ContentId,
                Prompt = state.Dialog?.PlainTextPrompt,
                Answers = answers
            };

            // Nothing is saved yet; the entry waits in the queue until ExecuteQueue runs.
            this.AddQueuedValue(EntryObject);

            return await base.EnqueueExtensionTask(node, extension, state);
        }


        public async override Task ExecuteQueue(WorkflowModelState state, ExtensionArguments args = null)
        {
            var queue = this.GetAllQueuedValues();

            /**
             * Only do something if there is data to process
             */
            if (queue != null && queue.Count > 0)
            {

                var user = await this.userProfileService.GetUserDoc();

                // One timestamp serves both the id lookup and any new response, so a newly created
                // response matches the id that was looked up.
                var OnDateTime = DateTimeOffset.Now;
                var id = SurveyResponse.CreateId(user, OnDateTime);
                var resp = await this.repo.GetAsync<SurveyResponse>(id);

                // When nothing is stored under that id, a new response is started, tagged with the
                // displayed quiz's workflow content id.
                if (resp == null) resp = new SurveyResponse(user, state.DisplayedQuiz?.Workflow?.ContentId, OnDateTime);

                foreach (var input in queue)
                {
                    resp.AddResponse(input);
                }

                // The response is saved once, after all queued entries have been added.
                await this.repo.SaveAsync(resp);

            }

        }



    }
}
