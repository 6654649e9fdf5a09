/*
 * Sends each data object to the processor registered for its exact runtime type, which fills that
 * processor's "~~...~~" tokens in a dialog or a string. Before dispatch, both entry points put the
 * current profile's user into the list, either replacing an existing IdmUser or appending one, and
 * then append a fresh SystemEnvironment. Callers therefore never need to supply either. For a
 * dialog, every matching processor edits the same Dialog in list order; for a string, only the
 * first matching processor runs. Exceptions are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Workflow.Processors;
using LANBEREX.IDM.Mobile.Utils;

namespace LANBEREX.IDM.Mobile.Services.Workflow
{
    public class WorkflowPreprocessorService : ServiceBase, IWorkflowPreprocessorService
    {
        /// <summary>
        /// Looked up with GetType(), so a subclass of a registered type finds no processor.
        /// </summary>
        protected Dictionary<Type, ProcessorBase> Processors = new Dictionary<Type, ProcessorBase>();
        /// <summary>
        /// Register ignores a second processor for a type already present, so the first one
        /// registered for a type is kept.
        /// </summary>
        public WorkflowPreprocessorService()
        {
            this.Register(new ArticleProcessor());
            this.Register(new UserProcessor());
            this.Register(new TipProcessor());
            this.Register(new DialogSubstitutionProcessor());
            this.Register(new SystemProcessor());
        
        }

        #region IWorkflowPreprocessorService implementation

        public void ProccessDialog(List<object> data, Dialog dialog)
        {
            try
            {
                // Only logged. The user and system entries are still added, and each processor
                // call below is skipped by its own null check.
                if (dialog == null)
                {
                    Logging.Warn("Cannot process null dialog");
                }
                if (data == null)
                {
                    // Otherwise the caller's own list is changed: calling twice with the same list
                    // appends a second SystemEnvironment.
                    data = new List<object>();
                }
                //Get User
                var user = UserProfileService.GetUserDocUnsafe();
                if (user == null)
                {
                    Logging.Warn("Unable to get user");
                }
                // Only the first IdmUser is replaced, and the replacement may be null; a null
                // entry is just logged in the loop below.
                var userIndex = data.FindIndex((d) => { return d is global::LANBEREX.Docstore.Models.IdmUser; });
                if(userIndex >= 0)
                {
                    data[userIndex] = user;
                }
                else
                {
                    data.Add(user);
                }
                
                SystemEnvironment system = GetSystemDetails();
                data.Add(system);


                // Order is the caller's items, then an appended user, then the system entry. Each
                // processor edits the prompt in place, so later processors see earlier
                // substitutions. Tokens under other main tokens are left alone, because
                // TokenSearch keeps only those containing the processor's MainToken.
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] == null)
                    {
                        Logging.Warn("Cannot process null data for dialog " + dialog?.ContentId);
                    }
                    else if (Processors.ContainsKey(data[i].GetType()))
                    {
                        Logging.Info("Processing data of type " + data[i].GetType() + " for dialog " + dialog?.ContentId);
                        if (dialog != null)
                        {
                            Processors[data[i].GetType()].ProcessDialog(data[i], dialog);
                        }
                    }
                    else
                    {
                        Logging.Warn("No processor registered for type " + data[i].GetType());
                    }
                }
              
            }
            catch (Exception ex)
            {
                LogError("Exception occured while processing dialog", ex);
            }
        }

        /// <summary>
        /// Returns an empty string when text is null, when no data item has a processor, or when an
        /// exception is caught.
        /// </summary>
        public string ProccessString(List<object> data, string text)
        {
            string replacedText = string.Empty;
            try
            {
                if (text == null)
                {
                    Logging.Warn("Cannot process null text");
                }
               

                if (data == null)
                {
                    data = new List<object>();
                }
                //Get User
                var user = UserProfileService.GetUserDocUnsafe();
                if (user == null)
                {
                    Logging.Warn("Unable to get user");
                    // With no user, no tokens are looked up. Only the "~~TOKEN|default~~" defaults
                    // are applied and the remaining delimiters are stripped.
                    return UpdateDefaultValuesinText(text);
                }
                var userIndex = data.FindIndex((d) => { return d is global::LANBEREX.Docstore.Models.IdmUser; });
                if (userIndex >= 0)
                {
                    data[userIndex] = user;
                }
                else
                {
                    data.Add(user);
                }
               
                SystemEnvironment system = GetSystemDetails();
                data.Add(system);
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] == null)
                    {
                        Logging.Warn("Cannot process null data for text " + text);
                    }
                    else if (Processors.ContainsKey(data[i].GetType()))
                    {
                        Logging.Info("Processing data of type " + data[i].GetType() + " for string " + text);
                        if (text != null)
                        {
                            // The loop stops after the first matching processor, so only its
                            // tokens are resolved. For [ArticleDoc, user, system], the user and
                            // system tokens stay in the text with their delimiters.
                            replacedText += Processors[data[i].GetType()].ProcessString(data[i],text);
                            break;
                        }
                    }
                    else
                    {
                        Logging.Warn("No processor registered for type " + data[i].GetType());
                    }
                }

            }
            catch (Exception ex)
            {
                LogError("Exception occured while processing dialog", ex);
            }
            return replacedText;
        }

        /// <summary>
        /// Keyed by ProcessorType; a processor whose type is already registered is silently
        /// skipped.
        /// </summary>
        public void Register(ProcessorBase processor)
        {
            if (!Processors.ContainsKey(processor.ProcessorType))
            {
                Processors.Add(processor.ProcessorType, processor);
            }
        }
        #endregion

        private SystemEnvironment GetSystemDetails()
        {
            // When SystemInfoService is null, both properties stay null instead of throwing.
            var system = new SystemEnvironment
            {
                DeviceId = SystemInfoService?.GetDeviceId(),
                AppVersion = SystemInfoService?.GetApplicationVersion(),
            };
            return system;
        }

        /// <summary>
        /// Applies "~~TOKEN|default~~" defaults and then removes every "~~". Example: "Hi
        /// ~~IdmUser.Name|friend~~!" becomes "Hi ~~friend~~!" and then "Hi friend!". A token
        /// without "|" keeps its inner text, so "~~IdmUser.Name~~" becomes "IdmUser.Name".
        /// </summary>
        public string UpdateDefaultValuesinText(string searchString)
        {
            string replacedValue = "";
            string defaultValue = string.Empty;
            try
            {
                int leftSearchStart = 0;

                while (searchString != null && leftSearchStart < searchString.Length)
                {
                    int leftDelimFoundPos = searchString.IndexOf(ProcessorBase.Delimiter, leftSearchStart);

                    // if we can't find a "~~"it means there are no more tokens in the searchString, break out of the loop
                    // we are done
                    if (leftDelimFoundPos == -1)
                    {
                        break;
                    }

                    leftDelimFoundPos += ProcessorBase.Delimiter.Length;

                    int rightDelimFoundPost = searchString.IndexOf(ProcessorBase.Delimiter, leftDelimFoundPos);

                    if (rightDelimFoundPost == -1)
                    {
                        break;
                    }

                    leftSearchStart = rightDelimFoundPost + ProcessorBase.Delimiter.Length;

                    replacedValue = searchString.Substring(leftDelimFoundPos, rightDelimFoundPost - leftDelimFoundPos);
                    //replace the token with the default value if it is specified
                    //format= TOKEN|default_value
                    if (replacedValue.Contains(ProcessorBase.ReplacemenetDelimiter))
                    {
                        // Takes the text between the first and second "|", so "A|b|c" gives "b".
                        defaultValue = replacedValue.Split(ProcessorBase.ReplacemenetDelimiter[0])[1];
                        //Search string will be replaced by default value
                        searchString = searchString.Replace(replacedValue, defaultValue);
                        // The string shrank, so the search resumes just past the default and its
                        // closing delimiter. In "Hi ~~friend~~!", 5 + 6 + 2 = 13, which is the
                        // position of "!".
                        leftSearchStart = leftDelimFoundPos + defaultValue.Length + ProcessorBase.Delimiter.Length;
                    }
                }
                //Ensures token not replaced with default value are also updated
                return searchString.Replace(ProcessorBase.Delimiter, string.Empty);

            }
            catch (Exception)
            {
                Logging.Error("Could not update default values in text: " + searchString);
                // Returns the last token's inner text, not the input, when an exception is caught.
                return replacedValue;
            }
        }
    }
}
