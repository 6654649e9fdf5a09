/*
 * Shows an article as a numbered title, with a check icon on the right that starts hidden. The
 * title is rebuilt from both the index and the article, so the two can be set in either order. A
 * tap anywhere on the tile raises Clicked with empty arguments.
 */
using System;
using LANBEREX.IDM.Mobile.Model.Content;
using Xamarin.Forms;

namespace Pelnoro.Components.Content
{
    /// <summary>
    /// An article of a topic plan: its number and title, and a check once it is viewed. A tap
    /// raises Clicked.
    /// </summary>
    public class TopicPlanArticleTile : ContentView
    {
        readonly BDLabel _titleLabel;
        readonly BDImage _viewedIcon;
        ArticleMetadata _articleMetadata;
        int _index;

        public event EventHandler Clicked;

        public TopicPlanArticleTile()
        {
            _titleLabel = new BDLabel { Style = (Style)Application.Current.Resources["RegularText"], HorizontalOptions = LayoutOptions.FillAndExpand, AutomationId = "TopicPlanArticleTitle" };
            _viewedIcon = new BDImage { Source = "md_check.svg", WidthRequest = 16, HeightRequest = 11, IsVisible = false, TintColor = (Color)Application.Current.Resources["Accent12Color"] };
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _titleLabel, _viewedIcon } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
        }

        public ArticleMetadata ArticleMetadata
        {
            get => _articleMetadata;
            set
            {
                _articleMetadata = value;
                UpdateTitle();
            }
        }

        /// <summary>
        /// The article's place in its topic plan, from 1.
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                UpdateTitle();
            }
        }

        /// <summary>
        /// Viewed has no field of its own: it is the check icon's visibility, so reading it reports
        /// what is on screen.
        /// </summary>
        public bool Viewed
        {
            get => _viewedIcon.IsVisible;
            set => _viewedIcon.IsVisible = value;
        }

        void UpdateTitle()
        {
            // Both setters end here. With Index 3 and no article set yet, the label reads "3. "
            // and fills in once ArticleMetadata arrives.
            _titleLabel.Text = $"{_index}. {_articleMetadata?.Article?.Title}";
        }
    }
}
