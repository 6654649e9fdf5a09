/*
 * Chooses the cell for each goal history row: header objects get the header cell with its progress
 * tracker, history items get the ordinary history cell.
 */
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms;

namespace Pelnoro.Components.Goals.ViewCells
{
    public class GoalHistoryTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are created once per selector and reused for every row.
        /// </summary>
        DataTemplate HeaderTemplate = new DataTemplate(typeof(GoalHistoryHeaderCell));
        DataTemplate HistoryTemplate = new DataTemplate(typeof(GoalHistoryCell));

        public GoalHistoryTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            DataTemplate template = null;

            // A header is tested first; any other item type returns null.
            if (item is GoalHistoryHeader)
                template = HeaderTemplate;
            else if(item is GoalHistoryItem)
                template = HistoryTemplate;

            return template;
        }
    }
}
