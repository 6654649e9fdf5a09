/*
 * Maps a raw Contentful Q&A entry to a document with a title, questions, an answer, an
 * answer-dialog link, a category and filter ids, keyed by content id and locale. The constructor
 * runs SetRaw before CreateId, then runs the field setters. Each setter reads the nested fields.*
 * path with the top-level key as the fallback. MergeContent overwrites all six fields from another
 * QnA.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANBEREX.Docstore.Content.Extensions;

namespace LANBEREX.Docstore.Content
{
    public class QnA : ContentDocument
    {
        public const string QuestionsPropertyName = "questions";
        public const string AnswerPropertyName = "answer";

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        [JsonProperty(PropertyName = "answerDialog")]
        public string AnswerDialog { get; set; }

        [JsonProperty(PropertyName = "bdCategory")]
        public string BDCategory { get; set; }

        /// <summary>
        /// Declared with new, so this hides the base member. Code holding a ContentDocument
        /// reference reads the base Questions, not this list.
        /// </summary>
        [JsonProperty(PropertyName = "questions")]
        public new List<string> Questions { get; set; } = new List<string>();

        /// <summary>
        /// Also hides a base member; the same holds for Filters.
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public new List<string> Filters { get; set; } = new List<string>();

        public QnA(JObject rawContent, string locale, List<string> allCountries)
        {
            SetRaw(rawContent, allCountries);
            Id = ContentDocument.CreateId(ContentId, locale);
            SetTitleFromJson(rawContent);
            SetQuestions(rawContent);
            SetAnswerFromJson(rawContent);
            SetAnswerDialogFromJson(rawContent);
            SetBDCategoryFromJson(rawContent);
            SetFilterIdsFromJson(rawContent);
        }

        public QnA()
        {
        }

        private void SetTitleFromJson(JObject rawContent)
        {
            // The nested key is englishTitle, while the fallback is plain title.
            Title = rawContent.StringValue("fields.englishTitle", rawContent.StringValue("title"));
        }

        private void SetAnswerFromJson(JObject rawContent)
        {
            Answer = rawContent.StringValue("fields.answer", rawContent.StringValue(AnswerPropertyName));
        }

        private void SetQuestions(JObject rawContent)
        {
            // Questions are separated by newlines, and blank lines are dropped. For example,
            // "a\n\n \nb" becomes ["a", "b"]. If both keys are missing, the list is
            // empty.
            Questions = (rawContent.StringValue("fields.questions", rawContent.StringValue(QuestionsPropertyName)) ?? string.Empty).Split(new[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
        }

        private void SetAnswerDialogFromJson(JObject rawContent)
        {
            // The nested read takes the link's sys.id, but the fallback reads top-level
            // answerDialog as a plain string.
            AnswerDialog = rawContent.StringValue("fields.answerDialog.sys.id", rawContent.StringValue("answerDialog"));
        }

        private void SetBDCategoryFromJson(JObject rawContent)
        {
            BDCategory = rawContent.StringValue("fields.bdCategory", rawContent.StringValue("bdCategory"));
        }

        protected void SetFilterIdsFromJson(JObject jObject)
        {
            var filters = jObject.ArrayValue("fields.filters", jObject.ArrayValue("filters"));
            if (filters != null)
            {
                foreach (var token in filters)
                {
                    // Each link's sys.id goes through CreateId before it is stored. The cast
                    // throws InvalidCastException for a non-object element. Entries are appended,
                    // and the list is not cleared first.
                    var filterId =   ((JObject)token).StringValue("sys.id").CreateId();
                    Filters.Add(filterId);
                }
            }
        }

        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);

            var document = inDoc as QnA;

            if (document == null)
            {
                return;
            }

            Title = document.Title;
            // Lists are taken by reference, so both documents share them after the merge.
            Questions = document.Questions;
            Answer = document.Answer;
            AnswerDialog = document.AnswerDialog;
            BDCategory = document.BDCategory;
            Filters = document.Filters;
        }
    }
}
