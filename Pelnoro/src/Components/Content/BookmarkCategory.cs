/*
 * Shows one saved-content category as a horizontal row: the title on the left takes the spare
 * width and the count sits on the right. Setting Category fills both labels and also hands the
 * same object to the base view as ClickedParameter, so whoever handles ClickedCommand receives the
 * SavedContent that was set.
 */
using LANBEREX.IDM.Mobile.Model;
using Xamarin.Forms;

namespace Pelnoro.Components.Content
{
    /// <summary>
    /// One category of the user's saved content: its title and how many items it holds. A tap
    /// runs ClickedCommand with the category.
    /// </summary>
    public class BookmarkCategory : TouchableView
    {
        readonly BDLabel _titleLabel;
        readonly BDLabel _countLabel;
        SavedContent _category;

        public BookmarkCategory()
        {
            _titleLabel = new BDLabel { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalTextAlignment = TextAlignment.Center, AutomationId = "BookmarkCategoryTitle" };
            _countLabel = new BDLabel { Style = (Style)Application.Current.Resources["Header4Style"], VerticalTextAlignment = TextAlignment.Center, AutomationId = "BookmarkCategoryCount" };
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _titleLabel, _countLabel } };
            Content = layout;
            TouchableLayout = layout;
        }

        public SavedContent Category
        {
            get => _category;
            set
            {
                _category = value;
                // Setting the parameter here keeps the command's argument in step with the
                // category shown; a null category blanks both labels and makes the parameter null.
                ClickedParameter = value;
                _titleLabel.Text = value?.Title;
                _countLabel.Text = value?.Count;
            }
        }
    }
}
