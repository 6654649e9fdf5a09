/*
 * Fills "Article" tokens in a dialog's prompt and choices from an article document. Any choice
 * token whose path contains "Tag" instead attaches one of the article's content tags to that
 * choice and shows the tag's display value. Tags are drawn per tag type from buckets built once
 * per call and shared by all choices. Two choices asking for the same type therefore get different
 * tags until that type runs out. Tags the current user already holds are passed over, unless they
 * are the only tags of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Workflow.Processors
{
    public class ArticleProcessor : ProcessorBase
    {
        public override Type ProcessorType
        {
            get
            {
                return typeof(ArticleDoc);
            }
        }

        public override string MainToken
        {
            get
            {
                return "Article";
            }
        }

        public override void ProcessDialog(object data, Dialog dialog)
        {
            // Fetched once so that every tag lookup in this call compares against the same user.
            IdmUser user = userProfileService.GetUserDocUnsafe();
            ArticleDoc article = data as ArticleDoc;
            // The prompt and plain choice tokens both resolve through this lowercase-keyed
            // dictionary; the base GetProperty lowercases the token path to match.
            IDictionary<string, object> articleDictionary = article.SerializeAllToJsonDictionaryLowercase();

            List<Token> tokens = TokenSearch(dialog.PlainTextPrompt);

            //process UserTag
            //instead of setting a string on the tokens since it's a LocalData Ctas
            //we will create a new tag.

            //get replacement on prompt
            ProcessDialogHelper(articleDictionary, dialog);

            // Lives only for this call. Each tag type's list is filled on first use and then
            // consumed across all choices.
            Dictionary<string, List<ContentTag>> buckets = new Dictionary<string, List<ContentTag>>();
            for (int i = 0; i < dialog.Choices.Count; i++)
            {
                var item = dialog.Choices[i];

                tokens = TokenSearch(item.PlainText);

                for (int j = 0; j < tokens.Count; j++)
                {
                    Token token = tokens[j];
                    // The check is a case-sensitive substring test. The tag type is the third
                    // dot-separated part, so a tag token needs at least three parts:
                    // "Article.Tag.topic" gives "topic".
                    if (token.Value.Contains("Tag"))
                    {
                        string tagType = token.Value.Split('.')[2];
                        //get one tag from this type already in the catalog
                        //get a new tag each time.
                        ContentTag tag = GetContentTag(buckets, article, tagType, user);
                        // When no tag of this type is left, nothing is attached and Replacement
                        // stays null.
                        if (tag != null)
                        {
                            // The tag is a clone made in GetContentTag, so attaching it leaves the
                            // article's own tag list untouched.
                            item.Tags.Add(tag);
                            //replace token
                            token.Replacement = tag?.DisplayValue;
                        }
                    }
                    else
                    {
                        //all other tokens
                        token.Replacement = GetProperty(token.Value, articleDictionary)?.ToString();
                        // Replaces the tag-free token on the choice, then moves on to the next
                        // token.
                        this.ReplaceAllOnChoice(token, item);
                        continue;
                    }
                    // Reached only by tag tokens, found or not. A null replacement makes
                    // String.Replace delete the matched ~~token~~ text.
                    this.ReplaceAllOnChoice(token, item);
                }
            }
        }

        /// <summary>
        /// Builds the bucket for a tag type on first request, then hands out its first entry and
        /// removes it. The first pass keeps only tags the user lacks; the second pass, run only if
        /// the first found none, keeps all tags of the type. Example: topic tags A (user has it)
        /// and B give a bucket of [B]. The first call returns B and the second returns null.
        /// </summary>
        protected ContentTag GetContentTag(Dictionary<string, List<ContentTag>> buckets, ArticleDoc article, string tagType, IdmUser user)
        {
            if(!buckets.ContainsKey(tagType))
            {
                List<ContentTag> tags = new List<ContentTag>();
                // Stored before filling, so even an empty list is cached. Later calls for the same
                // type then go straight to the count check.
                buckets[tagType] = tags;
                //First Pass - exclude user tags
                for(int i= 0; i < article.Tags.Count; i++)
                {
                    var tag = article.Tags[i];
                    if(tag.TagType == tagType 
                       && !UserHasTag(tag, user))
                    {
                        tags.Add(tag.Clone());
                    }
                }
                //Second Pass - Don't exlude user tags
                if (tags.Count == 0)
                {
                    for (int i = 0; i < article.Tags.Count; i++)
                    {
                        var tag = article.Tags[i];
                        if (tag.TagType == tagType)
                        {
                            tags.Add(tag.Clone());
                        }
                    }
                }
            }
            if (buckets[tagType].Count > 0)
            {
                var tag = buckets[tagType][0];
                // Removes by reference, which drops the first element so the next call gets the
                // following tag.
                buckets[tagType].Remove(tag);
                return tag;
            }
            return null;
        }

        /// <summary>
        /// A user holds the tag only if one of the user's tags has type "other" and a value equal
        /// to the content tag's Name. The user must not be null, since its Tags are read directly.
        /// </summary>
        private bool UserHasTag(ContentTag tag, IdmUser user)
        {
            var idmUserTag = new IdmUser.Tag("other", tag.Name, 1);
            for (int i = 0; i < user.Tags.Count(); i++)
            {
                var userTag = user.Tags.ElementAt(i);
                if (userTag.Type == idmUserTag.Type && userTag.Value == idmUserTag.Value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
