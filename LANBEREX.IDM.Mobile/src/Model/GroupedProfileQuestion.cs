/*
 * Represents one question in a grouped list as an observable collection of its ProfileQuestion
 * choices. It also carries the question text, the selected answer and whether the group is
 * expanded, all three fixed by the constructor, and Choices exposes the same underlying list the
 * collection holds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANBEREX.IDM.Mobile.Model
{
    public class GroupedProfileQuestion : ObservableCollection<ProfileQuestion>
    {
        public string Question
        {
            get;
            private set;
        }
        
        public string SelectedAnswer
        {
            get;
            private set;
        }

        public bool IsExpanded
        {
            get;
            private set;
        }

        public IEnumerable<ProfileQuestion> Choices
        {
            get { return this.Items; }
        }

        public GroupedProfileQuestion(string question,
            string selectedAnswer,
            bool isExpanded,
            IEnumerable<ProfileQuestion> items)
        {
            this.Question = question;
            this.SelectedAnswer = selectedAnswer;
            this.IsExpanded = isExpanded;

            // A null item list leaves the group empty; items go into the inner list directly,
            // which raises no change notifications.
            if (items != null)
            {
                foreach (ProfileQuestion item in items)
                {
                    this.Items.Add(item);
                }
            }
        }
    }
}
