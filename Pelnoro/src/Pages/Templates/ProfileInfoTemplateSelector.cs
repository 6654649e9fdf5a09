/*
 * Chooses the cell template for each ProfileQuestion in a profile list: questions whose header
 * equals the localized BGTargetRange text get the range cell, and all others get the default cell.
 */
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;

namespace Pelnoro.Pages.Templates
{
    public class ProfileInfoTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate Default;
        private readonly DataTemplate BGRangeView;

        public ProfileInfoTemplateSelector(ProfileInfoViewModel viewModel)
        {
            // Both templates are built once, and each factory makes a new cell per use; only
            // default cells receive the shared view model.
            Default = new DataTemplate(() => { return new ProfileInfoDefaultViewCell(viewModel); });
            BGRangeView = new DataTemplate(() => { return new ProfileInfoBGRangeViewCell(); });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var question = item as ProfileQuestion;

            // Matching is against the current localized resource string, not a fixed key.
            if (question.Header == AppResources.BGTargetRange)
            {
                return BGRangeView;
            }

            return Default;
        }
    }
}
