/*
 * Holds one answer option for a question: its text, image, payoff text, question and next-question
 * ids, and a selected flag.
 */
namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class Choice
    {
        public int Id { get; set; }
        public string Image { get; set; }
        public string ChoiceText { get; set; }
        int Order { get; set; }
        public string PayoffText { get; set; }
        public long QuestionId { get; set; }
        public long NextQuestionId { get; set; }
        public bool Selected { get; set; } = false;
    }
}
