/*
 * Holds a list of answer choices plus a free-form value dictionary, and trims the choices in place
 * by tag. Each filter first gathers every matching choice, then removes them after the scan, so
 * callers holding the same list see the reduced set.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    public class DialogSubstitutionData
    {
        /// <summary>
        /// Returns early when the flag is true or the list is null; otherwise it drops every choice
        /// with an exact, case-sensitive "de_diga1_prg" tag. For example, choices A (tags "x",
        /// "de_diga1_prg") and B (no tags) leave only B.
        /// </summary>
        public void FilterDigaContent(bool isUserUnderDiGAProgramActive)
        {
            if (isUserUnderDiGAProgramActive || ChoiceSubstitutionData == null)
            {
                return;
            }

            // Removal waits until the scan ends, because removing from a List inside its own
            // foreach throws InvalidOperationException.
            List<ChoiceSubstitutionData> choiceSubstitutionDataToRemoveList = new List<ChoiceSubstitutionData>();
            foreach (var choiceSubstitutionData in ChoiceSubstitutionData)
            {
                if (choiceSubstitutionData.Tags != null)
                {
                    foreach (var tag in choiceSubstitutionData.Tags)
                    {
                        if (tag != null && tag.Equals("de_diga1_prg"))
                        {
                            choiceSubstitutionDataToRemoveList.Add(choiceSubstitutionData);
                            // Stops at the first matching tag, so a choice with the tag repeated
                            // is queued only once.
                            break;
                        }
                    }
                }
            }

            if (choiceSubstitutionDataToRemoveList.Count == 0)
            {
                return;
            }

            foreach (var toRemove in choiceSubstitutionDataToRemoveList)
            {
                ChoiceSubstitutionData?.Remove(toRemove);
            }
        }
        
        /// <summary>
        /// Unlike the program filter, this one has no flag and runs on every call, removing choices
        /// tagged "recommender_shun_me".
        /// </summary>
        public void FilterRecommenderShunMeContent()
        {
            if (ChoiceSubstitutionData == null)
            {
                return;
            }

            List<ChoiceSubstitutionData> choiceSubstitutionDataToRemoveList = new List<ChoiceSubstitutionData>();
            foreach (var choiceSubstitutionData in ChoiceSubstitutionData)
            {
                if (choiceSubstitutionData.Tags != null)
                {
                    foreach (var tag in choiceSubstitutionData.Tags)
                    {
                        if (tag != null && tag.Equals("recommender_shun_me"))
                        {
                            choiceSubstitutionDataToRemoveList.Add(choiceSubstitutionData);
                            break;
                        }
                    }
                }
            }

            if (choiceSubstitutionDataToRemoveList.Count == 0)
            {
                return;
            }

            foreach (var toRemove in choiceSubstitutionDataToRemoveList)
            {
                ChoiceSubstitutionData?.Remove(toRemove);
            }
        }
        
        /// <summary>
        /// Both are public fields that start empty, so a new instance never has a null list unless
        /// a caller assigns one.
        /// </summary>
        public List<ChoiceSubstitutionData> ChoiceSubstitutionData = new List<ChoiceSubstitutionData>();
        public Dictionary<string, object> Data = new Dictionary<string, object>();
    }

    public class ChoiceSubstitutionData
    {     
        public string DocumentId;
        public string Text;
        public string DeepLink;
        public string[] Tags;
        public Dictionary<string, object> Data;
    }

    public class DataFieldNames
    {
        public static readonly string BG_VALUE = "bg_value";
        public static readonly string DATETIME_VALUE = "datetime_value";
    }
}
