/*
 * Fills "DialogSubstitution" tokens from a DialogSubstitutionData object by turning it into a
 * JObject, whose lookup can follow bracketed array indexes such as "results[2]". Each choice also
 * receives the object's Data as local data and, matched by position, a deep link from
 * ChoiceSubstitutionData. A choice whose token lookup throws, such as an index past the end of a
 * result array, is dropped from the dialog after the loop.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class DialogSubstitutionProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(DialogSubstitutionData);
            }
        }

        public override string MainToken
        {
            get
            {
                return "DialogSubstitution";
            }
        }

        public override void ProcessDialog(object data, Dialog dialog)
        {
            var myObj = data as DialogSubstitutionData;
            // Round-tripping through JSON gives a JObject, so the JObject overloads of
            // ProcessDialogHelper and GetProperty are used here.
            var json = JsonConvert.SerializeObject(data);
            JObject jObj = JsonConvert.DeserializeObject<JObject>(json);
            //process the prompt
            if (jObj != null)
            {
                ProcessDialogHelper(jObj, dialog);
            }

            //choices
            List<Token> tokens = new List<Token>();
            List<DynamicChoice> choicesToRemove = new List<DynamicChoice>();
            if (dialog.Choices != null && dialog.Choices.Count > 0)
            {
                for (int i = 0; i < dialog.Choices.Count; i++)
                {
                    var item = dialog.Choices[i];
                    // The cast above must succeed, because myObj is dereferenced here for every
                    // choice.
                    item.LocalData = myObj.Data;
                    // Choice i pairs with entry i. With 3 choices and 2 entries, the third choice
                    // keeps its existing ExitUrl.
                    if (myObj.ChoiceSubstitutionData.Count > i && myObj.ChoiceSubstitutionData[i].DeepLink != null)
                    {
                        item.ExitUrl = myObj.ChoiceSubstitutionData[i].DeepLink;
                    }
                    tokens = TokenSearch(item.PlainText);

                    try
                    {
                        
                        for (int j = 0; j < tokens.Count; j++)
                        {
                            Token token = tokens[j];

                            //replace the token with what we found in the data
                            //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                            string replacement = GetProperty(token.Value, jObj);
                            if (replacement != null)
                            {
                                token.Replacement = replacement;
                                this.ReplaceAllOnChoice(token, item);
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        Logging.Warn("Encountered error in token replacement. Note: This is expected when we don't have enough search results to match the chois in the dialog \n" + e.ToString());
                        // Collected and removed after the loop, because removing during it would
                        // shift indexes and misalign choices with ChoiceSubstitutionData[i].
                        choicesToRemove.Add(item);
                    }
                }
                foreach(DynamicChoice choice in choicesToRemove)
                {
                    dialog.Choices.Remove(choice);
                }
            }
        }
    }
}
