/*
 * Carries the workflow state passed between extension processors: the current dialog, the
 * displayed quiz, context data and the choices selected so far.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.ViewModel.Content.Extensions
{
    public class WorkflowModelState
    {

        protected ObservableCollection<DynamicChoice> _selectedChoices;
        public ObservableCollection<DynamicChoice> SelectedChoices { get => _selectedChoices; set => _selectedChoices = value; }
        public Dialog Dialog { get; set; }
        public DisplayedQuiz DisplayedQuiz { get; set; }

        public List<object> ContextData { get; set; }

        public WorkflowModelState Clone()
        {
            var clone = new WorkflowModelState();
            /**
             * Clone the SelectedChoices
             */
            if (this.SelectedChoices != null)
            {
                // The clone gets its own collection, so adding or removing items does not affect
                // the original. The DynamicChoice objects are shared, though, so an InputValue
                // edit shows in both. A null collection stays null.
                clone.SelectedChoices = new ObservableCollection<DynamicChoice>();
                foreach(var sel in this.SelectedChoices)
                {
                    clone.SelectedChoices.Add(sel);
                }
            }
            // Dialog, DisplayedQuiz and ContextData are shared references, not copies.
            clone.Dialog = Dialog;
            clone.DisplayedQuiz = DisplayedQuiz;
            clone.ContextData = ContextData;
            return clone;
        }
    }
}
