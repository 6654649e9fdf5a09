/*
 * Shows a topic plan as a header row, then a progress bar and the count of lessons left. The
 * header holds the lock, the title, a filler view that pushes the chevron to the right edge, and
 * the chevron. Setting TopicPlanMetadata fans its values out through the PercentCompleted,
 * NumberOfLessonsLeft and IsLocked setters, which a page may also set one by one afterwards. The
 * chevron's turn is kept only in this tile, and a tap raises Clicked without changing it.
 */
using System;
using LANBEREX.IDM.Mobile.Model.Content;
using Xamarin.Forms;

namespace Pelnoro.Components.Content
{
    /// <summary>
    /// A topic plan of a curriculum: its name, how far the user is through it and how many
    /// lessons are left, a lock while it is locked, and a chevron that points down while its
    /// articles are shown. A tap raises Clicked.
    /// </summary>
    public class TopicPlanSummaryTile : ContentView
    {
        readonly BDLabel _titleLabel;
        readonly BDLabel _lessonsLeftLabel;
        readonly ProgressBar _progressBar;
        readonly BDImage _lockIcon;
        readonly BDImage _chevron;
        TopicPlanMetadata _topicPlanMetadata;
        int _numberOfLessonsLeft;
        bool _expanded;

        public event EventHandler Clicked;

        public TopicPlanSummaryTile()
        {
            _titleLabel = new BDLabel { Style = (Style)Application.Current.Resources["Header3Style"], AutomationId = "TopicPlanTitle" };
            _lessonsLeftLabel = new BDLabel { Style = (Style)Application.Current.Resources["HintSmallLabelStyle"], AutomationId = "TopicPlanLessonsLeft" };
            _progressBar = new ProgressBar { HeightRequest = 12 };
            _lockIcon = new BDImage { Source = "icon_lock.svg", WidthRequest = 16, HeightRequest = 16, IsVisible = false };
            _chevron = new BDImage { Source = "md_arrow_down.svg", WidthRequest = 20, HeightRequest = 10, VerticalOptions = LayoutOptions.Center };
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _lockIcon, _titleLabel, new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand }, _chevron }
            };
            Content = new StackLayout { Spacing = 8, Children = { header, _progressBar, _lessonsLeftLabel } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
        }

        public TopicPlanMetadata TopicPlanMetadata
        {
            get => _topicPlanMetadata;
            set
            {
                _topicPlanMetadata = value;
                _titleLabel.Text = value?.TopicPlan?.DisplayName;
                // A null plan resets the bar to 0 and the count to 0 and hides the lock, rather
                // than keeping the previous plan's values.
                PercentCompleted = value?.PercentCompleted ?? 0;
                NumberOfLessonsLeft = value?.NumberOfLessonsLeft ?? 0;
                IsLocked = value?.IsLocked ?? false;
            }
        }

        public double PercentCompleted
        {
            get => _progressBar.ProgressPercent;
            set => _progressBar.ProgressPercent = value;
        }

        public int NumberOfLessonsLeft
        {
            get => _numberOfLessonsLeft;
            set
            {
                _numberOfLessonsLeft = value;
                // The label shows the bare number, e.g. "4", with no wording around it.
                _lessonsLeftLabel.Text = value.ToString();
            }
        }

        public bool IsLocked
        {
            get => _lockIcon.IsVisible;
            set
            {
                _lockIcon.IsVisible = value;
                // The lock state is also written back into the metadata object that was given, so
                // changing it here changes that shared object; before any metadata is set, only
                // the icon changes.
                if (_topicPlanMetadata != null)
                {
                    _topicPlanMetadata.IsLocked = value;
                }
            }
        }

        /// <summary>
        /// Turns the chevron between its collapsed and expanded way.
        /// </summary>
        public void ToggleTileState()
        {
            // Each call flips the state, so two calls bring the chevron back to 0 degrees; the
            // caller must call it once per expand or collapse to keep it matching the articles
            // shown.
            _expanded = !_expanded;
            _chevron.Rotation = _expanded ? 180 : 0;
        }
    }
}
