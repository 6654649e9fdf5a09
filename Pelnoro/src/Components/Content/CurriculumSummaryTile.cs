using System;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;

namespace Pelnoro.Components.Content
{
    /// <summary>
    /// A curriculum: its picture, its name and how many topics it has. A tap raises Clicked.
    /// </summary>
    public class CurriculumSummaryTile : ContentView
    {
        readonly Frame _frame;
        readonly BDImage _image;
        readonly BDLabel _titleLabel;
        readonly BDLabel _topicsLabel;
        TopicPlanGroup _curriculum;

        public event EventHandler Clicked;

        /// <summary>
        /// A tile shown as a card, with corners and shadow, stands among other cards (the program
        /// page); otherwise it spans the page (the learn page).
        /// </summary>
        public CurriculumSummaryTile(bool showAsCard)
        {
            _image = new BDImage { Aspect = Aspect.AspectFill, HeightRequest = 120 };
            _titleLabel = new BDLabel { Style = (Style)Application.Current.Resources["Header3Style"], AutomationId = "CurriculumTitle" };
            _topicsLabel = new BDLabel { Style = (Style)Application.Current.Resources["HintSmallLabelStyle"], AutomationId = "CurriculumTopics" };
            _frame = showAsCard
                ? new FrameWithShadowEffect { HasShadow = true, CornerRadius = (float)Application.Current.Resources["CardsCornerRadius"] }
                : new Frame { HasShadow = false, CornerRadius = 0 };
            _frame.Padding = 0;
            _frame.IsClippedToBounds = true;
            _frame.Content = new StackLayout
            {
                Spacing = 8,
                Children = { _image, new StackLayout { Padding = new Thickness(16, 0, 16, 16), Spacing = 4, Children = { _titleLabel, _topicsLabel } } }
            };
            Content = _frame;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
        }

        public TopicPlanGroup Curriculum
        {
            get => _curriculum;
            set
            {
                _curriculum = value;
                _image.Source = value?.ImageUrl;
                _titleLabel.Text = value?.DisplayName;
                _topicsLabel.Text = string.Format(AppResources.NumberOfTopics, value?.TopicPlans?.Count ?? 0);
            }
        }
    }
}
