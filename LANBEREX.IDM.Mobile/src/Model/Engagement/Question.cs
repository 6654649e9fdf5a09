/*
 * Holds a question's title and text, its Choice options, workflow and next-question ids, and an
 * Answered flag that starts false.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class Question
    {
        public int Id { get; set; }
        public string QuestionText { get; set; }
        public string Title { get; set; }
        public long WokflowId { get; set; }
        public List<Choice> Choices { get; set; }
        public long NextQuestionId { get; set; }
        public bool Answered { get; set; } = false;
    }
}
