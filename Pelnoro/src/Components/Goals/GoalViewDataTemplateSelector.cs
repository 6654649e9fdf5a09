/*
 * Picks the cell layout for each goal-list item from its item kind. The nine templates are built
 * once per selector and handed back by reference, so every item of a kind gets the same template
 * instance. OnSelectTemplate reads the item's Type and switches to the matching field, falling
 * back to an action-button layout for any kind it does not list.
 */
using System;
using Xamarin.Forms;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Components.Goals.ViewCells;

namespace Pelnoro.Components.Goals
{
    public class GoalViewDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These templates are field initializers, so they are created once per selector instance
        /// rather than on every selection call.
        /// </summary>
        DataTemplate ActionButtonTemplate = new DataTemplate(typeof(ActionButtonCell));
        DataTemplate RelatedArticleTemplate = new DataTemplate(typeof(RelatedArticleViewCell));
        DataTemplate HeaderTemplate = new DataTemplate(typeof(HeaderViewCell));
        DataTemplate TopCellTemplate = new DataTemplate(typeof(GoalsTopViewCell));
        DataTemplate MinimizedHistory = new DataTemplate(typeof(MinimizedHistoryViewCell));
        DataTemplate ExpandededHistory = new DataTemplate(typeof(ExpandedHistoryViewCell));
        DataTemplate HideTemplate = new DataTemplate(typeof(HideViewCell));
        DataTemplate ShowTemplate = new DataTemplate(typeof(ShowViewCell));
        DataTemplate HistoryTemplate = new DataTemplate(typeof(GoalHistoryCategoryCell));

        public GoalViewDataTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must be a GoalListItemModel; any other object makes this cast null and the
            // Type read below throws.
            var itemType = item as GoalListItemModel;

            // This fresh template is returned only when Type matches none of the cases, and unlike
            // the fields it is a new instance on every such call.
            DataTemplate selector = new DataTemplate(typeof(ActionButtonCell));

            switch (itemType.Type)
            {
                case ItemType.ActionButton:
                    selector = ActionButtonTemplate;
                    break;
                case ItemType.RelatedArticle:
                    selector = RelatedArticleTemplate;
                    break;
                case ItemType.Header:
                    selector = HeaderTemplate;
                    break;
                case ItemType.TopCell:
                    selector = TopCellTemplate;
                    break;
                case ItemType.MinimizedHistory:
                    selector = MinimizedHistory;
                    break;
                case ItemType.ExpandedHistory:
                    selector = ExpandededHistory;
                    break;
                case ItemType.HideCell:
                    selector = HideTemplate;
                    break;
                case ItemType.ShowCell:
                    selector = ShowTemplate;
                    break;
                case ItemType.History:
                    selector = HistoryTemplate;
                    break;
            }

            return selector;
        }

    }
}
