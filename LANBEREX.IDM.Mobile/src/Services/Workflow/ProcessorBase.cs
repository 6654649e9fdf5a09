using System;
using System.Collections.Generic;
using System.Globalization;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.Services.Workflow
{
    /// <summary>
    /// Base for the token processors. A token is text between a pair of "~~" delimiters, such as
    /// "~~Article.Title~~". A subclass handles a token only when its text contains the subclass's
    /// MainToken.
    /// </summary>
    public class ProcessorBase
    {
        /// <summary>
        /// Token delimiter. The same string opens and closes a token, so a token text can never
        /// contain "~~".
        /// </summary>
        public const string Delimiter = "~~";
        /// <summary>
        /// Wraps an optional format name at the front of a token, for example
        /// "~~$date$IdmUser.Birthday~~" gives Format "date" and Value "IdmUser.Birthday".
        /// </summary>
        protected const string FormatDelimiter = "$";
        /// <summary>
        /// Separates a token from its default value in UpdateDefaultValuesinText, as in
        /// "TOKEN|default".
        /// </summary>
        public const string ReplacemenetDelimiter = "|";

        /// <summary>
        /// Resolved from the IoC registry on every access, not cached.
        /// </summary>
        protected IIdmUserProfileService userProfileService => IoCRegistry.Locate<IIdmUserProfileService>(true, false);

        /// <summary>
        /// Key under which WorkflowPreprocessorService registers this processor. A subclass must
        /// override it, because the base returns null and a null dictionary key throws.
        /// </summary>
        public virtual Type ProcessorType
        {
            get { return null; }
        }
        /// <summary>
        /// Used with string.Contains in TokenSearch. The base value of null makes Contains throw,
        /// so every registered subclass must override it.
        /// </summary>
        public virtual string MainToken
        {
            get { return null; }
        }

        /// <summary>
        /// Fills the prompt from the data's lowercase JSON dictionary, then fills each choice. If
        /// data is not a DocBaseModel, the dictionary is null and only the choices are processed.
        /// </summary>
        public virtual void ProcessDialog(object data, Dialog dialog)
        {
            IDictionary<string, object> userDictionary = (data as DocBaseModel)?.SerializeAllToJsonDictionaryLowercase();
            if (userDictionary != null)
            {
                //process the prompt
                ProcessDialogHelper(userDictionary, dialog);
            }
            //choices
            List<Token> tokens = new List<Token>();
            
            // With a null dictionary, GetProperty returns that null dictionary, so the replacement
            // is null and choices only resolve when data is a DocBaseModel.
            if (dialog.Choices != null && dialog.Choices.Count > 0)
            {
                // Not read in the base implementation.
                Dictionary<string, List<ContentTag>> buckets = new Dictionary<string, List<ContentTag>>();
                for (int i = 0; i < dialog.Choices.Count; i++)
                {
                    var item = dialog.Choices[i];
                    // Each choice is searched only in PlainText. The replacement is then applied
                    // to both Text and PlainText.
                    tokens = TokenSearch(item.PlainText);

                    for (int j = 0; j < tokens.Count; j++)
                    {
                        Token token = tokens[j];
                        
                        //replace the token with what we found in the data
                        //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                        token.Replacement = GetProperty(token.Value, userDictionary)?.ToString();
                        this.ReplaceAllOnChoice(token, item);
                    }
                }
            }
        }
        /// <summary>
        /// Returns an empty string, not the input text, when data is not a DocBaseModel.
        /// </summary>
        public virtual string ProcessString(object data, string text)
        {
            string replacedText = string.Empty;
            IDictionary<string, object> userDictionary = (data as DocBaseModel)?.SerializeAllToJsonDictionaryLowercase();
            if (userDictionary != null)
            {
                replacedText = ProcessStringHelper(userDictionary, text);          
            }

            return replacedText;
        }

        /// <summary>
        /// Replaces every occurrence of the full delimited token in both the plain and HTML prompt.
        /// Tokens are found only in PlainTextPrompt, so an HTML token missing from the plain prompt
        /// is left as it is.
        /// </summary>
        protected void ReplaceAllOnDialog(Token token, Dialog dialog)
        {
            if (dialog.PlainTextPrompt != null)
            {
                // OriginalValue keeps any "$format$" prefix, so the search string matches the
                // exact token text.
                dialog.PlainTextPrompt = dialog.PlainTextPrompt.Replace(Delimiter + token.OriginalValue + Delimiter, token.FormattedReplacement());
            }

            if (dialog.HtmlDoc != null)
            {
                dialog.HtmlDoc = dialog.HtmlDoc.Replace(Delimiter + token.OriginalValue + Delimiter, token.FormattedReplacement());
            }
        }

        /// <summary>
        /// A null or empty input returns an empty string.
        /// </summary>
        protected string ReplaceAllOnString(Token token, string text)
        {
            string replacedText = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                replacedText = text.Replace(Delimiter + token.OriginalValue + Delimiter, token.FormattedReplacement());
            }
            return replacedText;
        }

        protected void ReplaceAllOnChoice(Token token, DynamicChoice choice)
        {
            if (choice.Text != null)
            {
                choice.Text = choice.Text.Replace(Delimiter + token.OriginalValue + Delimiter, token.FormattedReplacement());
            }
            if (choice.PlainText != null)
            {
                choice.PlainText = choice.PlainText.Replace(Delimiter + token.OriginalValue + Delimiter, token.FormattedReplacement());
            }
        }
        /// <summary>
        /// The prompt tokens are found once, before any replacement. A replacement that itself
        /// contains "~~" is therefore not rescanned.
        /// </summary>
        protected void ProcessDialogHelper(IDictionary<string, object> properties, Dialog dialog)
        {
            //process the prompt
            List<Token> tokens = TokenSearch(dialog.PlainTextPrompt);
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];               

                //replace the token with what we found in the data
                //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                if (token != null && token.Value != null)
                {
                    // A property that is missing ends up null or as the lowercased path (see
                    // GetProperty). String.Replace with a null value removes the token text.
                    string replacement = GetProperty(token.Value, properties)?.ToString();
                    token.Replacement = replacement;
                    this.ReplaceAllOnDialog(token, dialog);
                }
            }
        }
        protected void ProcessDialogHelper(JObject properties, Dialog dialog)
        {
            //process the prompt
            List<Token> tokens = TokenSearch(dialog.PlainTextPrompt);
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];                

                //replace the token with what we found in the data
                //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                if (token != null && token.Value != null)
                {
                    string replacement = GetProperty(token.Value, properties)?.ToString();
                    token.Replacement = replacement;
                    this.ReplaceAllOnDialog(token, dialog);
                }
            }
        }
        /// <summary>
        /// Each replacement feeds the text of the next one, so a later token sees the earlier
        /// substitutions.
        /// </summary>
        protected string ProcessStringHelper(IDictionary<string, object> properties, string text)
        {
            //Find keys
            List<Token> tokens = TokenSearch(text);
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
               
                //replace the token with what we found in the data
                //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                if (token != null && token.Value != null)
                {
                    string replacement = GetProperty(token.Value, properties)?.ToString();
                    token.Replacement = replacement;
                    text = this.ReplaceAllOnString(token, text);
                }
            }
            return text;
        }
        /// <summary>
        /// Returns an empty string when no valid token was found, not the unchanged text.
        /// </summary>
        protected string ProcessStringHelper(JObject properties, string text)
        {
            //Find keys
            List<Token> tokens = TokenSearch(text);
            string replacedText = string.Empty;
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];

                //replace the token with what we found in the data
                //If we fail to find the token, the replacement will ==null and likewise the dialog text will remain unchanged
                if (token != null && token.Value != null)
                {
                    string replacement = GetProperty(token.Value, properties)?.ToString();
                    token.Replacement = replacement;
                    text = this.ReplaceAllOnString(token, text);
                    replacedText = text;
                }
            }
            return replacedText;
        }

        /// <summary>
        /// Used when no user data exists. Each "TOKEN|default" is swapped for its default, then all
        /// remaining "~~" are stripped. For example "Hi ~~IdmUser.Name|friend~~" becomes "Hi
        /// friend".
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
                    int leftDelimFoundPos = searchString.IndexOf(Delimiter, leftSearchStart);

                    // if we can't find a "~~"it means there are no more tokens in the searchString, break out of the loop
                    // we are done
                    if (leftDelimFoundPos == -1)
                    {
                        break;
                    }

                    leftDelimFoundPos += Delimiter.Length;

                    int rightDelimFoundPost = searchString.IndexOf(Delimiter, leftDelimFoundPos);

                    if (rightDelimFoundPost == -1)
                    {
                        break;
                    }

                    // The next search starts after the closing delimiter, so the text between two
                    // tokens is never read as a token.
                    leftSearchStart = rightDelimFoundPost + Delimiter.Length;

                    replacedValue = searchString.Substring(leftDelimFoundPos, rightDelimFoundPost - leftDelimFoundPos);
                    //replace the token with the default value if it is specified
                    //format= TOKEN|default_value
                    if(replacedValue.Contains(ReplacemenetDelimiter))
                    {
                        // Takes the text after the first "|". Any further "|" parts are dropped.
                        // For example "A|b|c" gives "b".
                        defaultValue = replacedValue.Split(ReplacemenetDelimiter[0])[1];
                        //Search string will be replaced by default value
                        searchString = searchString.Replace(replacedValue,defaultValue);
                        leftSearchStart = leftDelimFoundPos + defaultValue.Length + Delimiter.Length;
                     }
                }
                //Ensures token not replaced with default value are also updated
               return searchString.Replace(Delimiter,string.Empty);
                
            }
            catch (Exception)
            {
                Logging.Error("Could not update default values in text: " + searchString);
                // On failure this returns the last token text found, not the input.
                return replacedValue;
            }
        }

        /// <summary>
        /// Collects the tokens whose inner text contains MainToken. Tokens for other processors are
        /// skipped, so each processor fills only its own tokens.
        /// </summary>
        protected List<Token> TokenSearch(string searchString)
        {

            List<Token> tokenCollection = new List<Token>();
            int leftSearchStart = 0;

            while (searchString != null && leftSearchStart < searchString.Length)
            {
                int leftDelimFoundPos = searchString.IndexOf(Delimiter, leftSearchStart);

                // if we can't find a "~~"it means there are no more tokens in the searchString, break out of the loop
                // we are done
                if (leftDelimFoundPos == -1)
                {
                    break;
                }

                leftDelimFoundPos += Delimiter.Length;

                int rightDelimFoundPost = searchString.IndexOf(Delimiter, leftDelimFoundPos);

                // An unclosed "~~" ends the search, but the tokens found so far are still
                // returned.
                if (rightDelimFoundPost == -1)
                {
                    Logging.Warn("Could not find end ~~ while parsing tokens");
                    return tokenCollection;
                }

                leftSearchStart = rightDelimFoundPost + Delimiter.Length;

                string innerSearchString = searchString.Substring(leftDelimFoundPos, rightDelimFoundPost - leftDelimFoundPos);

                //check for main token
                if (innerSearchString.Contains(MainToken))
                {
                    string format = null;
                    Token newToken = new Token();
                    newToken.OriginalValue = innerSearchString;

                    // Only the first "$...$" pair is treated as a format. Whatever follows the
                    // closing "$" becomes Value.
                    int leftFormatDelimFoundPos = innerSearchString.IndexOf(FormatDelimiter, 0);
                    if (leftFormatDelimFoundPos != -1)
                    {
                        leftFormatDelimFoundPos += FormatDelimiter.Length;
                        int rightFormatDelimFoundPos = innerSearchString.IndexOf(FormatDelimiter, leftFormatDelimFoundPos);
                        if (rightFormatDelimFoundPos == -1)
                        {
                            // An unclosed "$" drops this token and every token after it.
                            Logging.Warn("Could not find end $ while parsing tokens");
                            return tokenCollection;
                        }
                        else
                        {
                            format = innerSearchString.Substring(leftFormatDelimFoundPos, rightFormatDelimFoundPos - leftFormatDelimFoundPos);
                            // The closing "$" is skipped so that Value starts right after it. For
                            // example "$time$Tip.At" gives Value "Tip.At".
                            rightFormatDelimFoundPos += 1; //Length of $;
                            innerSearchString = innerSearchString.Substring(rightFormatDelimFoundPos, innerSearchString.Length - rightFormatDelimFoundPos);
                        }
                    }

                    newToken.Value = innerSearchString;
                    newToken.Format = format; //setting to null if not found;
                    tokenCollection.Add(newToken);
                }
            }

            return tokenCollection;
        }

        /// <summary>
        /// Walks a dotted path through nested dictionaries. The key match depends on the
        /// lowercasing on both sides: the dictionary keys are lowercase and the path is lowercased
        /// here.
        /// </summary>
        protected object GetProperty(string st, IDictionary<string, object> dictionary)
        {

            st = st.ToLower();
            string[] words = st.Split('.');

            object data = dictionary;
            //Start at 1 since the first index will be refercing 'intent' which is stripped
            //from the dictionary already
            for (int i = 1; i < words.Length; i++)
            {
                try
                {
                    // When a segment reaches a value that is not a dictionary, the remaining
                    // segments are ignored and that value is returned.
                    if (data is IDictionary<string, object>)
                    {
                        data = (data as IDictionary<string, object>)[words[i]];
                    }
                }
                catch (Exception)
                {
                    Logging.Warn("Could not find property " + words[i]);
                    // A missing key returns the lowercased path itself, so the token shows the
                    // path text rather than staying unchanged.
                    return st;
                }
            }
            return data;
        }

        /// <summary>
        /// A JObject walk that supports one array index per segment, as in "Items[2]". Unlike the
        /// dictionary version, it throws on a missing key or a bad index, and callers rely on that
        /// to detect failures.
        /// </summary>
        protected string GetProperty(string property, JObject dialogData)
        {
            string[] words = property.Split('.');
            object data = dialogData;

            //Start at 1 since the first index will be refercing 'intent' which is stripped
            //from the dictionary already
            for (int i = 1; i < words.Length; i++)
            {
                string key = words[i];
                if (data is JObject)
                {
                    if (key.Contains("["))
                    {
                        int index = key.IndexOf("[");
                        int lastIndex = key.IndexOf("]");
                        // Only the text between the first "[" and the first "]" is parsed. A
                        // non-numeric index throws FormatException.
                        int indexInSearchText = int.Parse(key.Substring(index + 1, lastIndex - index - 1));
                        key = key.Substring(0, index);
                        data = (data as JObject)[key];
                        data = (data as JArray)[indexInSearchText];
                    }
                    else
                    {
                        data = (data as JObject)[key];
                    }
                }
            }
            // A missing key leaves data null, so the ToString call here throws.
            return data.ToString();
        }
    }
    /// <summary>
    /// Format names recognised after the "$" prefix.
    /// </summary>
    public class StringReplacementFormat {
        public static readonly string DATE_TIME = "date_time";
        public static readonly string DATE = "date";
        public static readonly string TIME = "time";
    }
    public class Token
    {
        public string OriginalValue { get; set; }
        public string Value { get; set; }
        public int Location { get; set; }
        public string Replacement { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// Throws FormatException when a date or time format is set but Replacement does not match
        /// "MM/dd/yy H:mm:ss tt" in invariant culture. For example "03/07/24 9:05:00 AM" parses.
        /// </summary>
        public string FormattedReplacement()
        {
            if (Format == null)
            {
                return Replacement;
            }

            // "date_time" and any unknown format fall through and return Replacement unchanged.
            if (Format == StringReplacementFormat.DATE || Format == StringReplacementFormat.TIME)
            {
                DateTime parsedDate;
                if (!DateTime.TryParseExact(Replacement, "MM/dd/yy H:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                {
                    throw new FormatException("Could not parse date " + Replacement);
                }
                
                var pattern = Resources.BundleResourceManager.GetShortTimePattern();
                if (Format == StringReplacementFormat.TIME)
                {
                    return Resources.BundleResourceManager.TranslateTime(parsedDate);
                }
                else if (Format == StringReplacementFormat.DATE)
                {
                    return Resources.BundleResourceManager.TranslateDate(parsedDate);
                }
                return Replacement;
            }
            return Replacement;
        }
    }
}
