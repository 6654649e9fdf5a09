using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.ViewModel.Engagement;
using Xamarin.Forms;

namespace Pelnoro.Components.Content
{
    /// <summary>
    /// A promotion starter shown as a tile: its title and text on its primary colour. A tap runs
    /// the tile's ClickedCommand, which its page points at ViewModel.PromoStarterTappedCommand.
    /// </summary>
    public class PromoStarterTile : TouchableView
    {
        public static readonly BindableProperty PromoStarterProperty = BindableProperty.Create(nameof(PromoStarter), typeof(Starter), typeof(PromoStarterTile), null,
            propertyChanged: (bindable, oldV, newV) => ((PromoStarterTile)bindable).UpdatePromoStarter((Starter)newV));

        readonly Frame _frame;
        readonly BDLabel _titleLabel;
        readonly BDLabel _textLabel;

        /// <summary>
        /// A tile shown as a card, with corners and shadow, stands among other cards (the program
        /// pages); otherwise it spans the page (the dashboard).
        /// </summary>
        public PromoStarterTile(bool showAsCard)
        {
            ViewModel = new PromoStarterViewModel();
            _titleLabel = new BDLabel { Style = (Style)Application.Current.Resources["Header4Style"], AutomationId = "promoTitleLabel" };
            _textLabel = new BDLabel { Style = (Style)Application.Current.Resources["RegularText"], AutomationId = "promoTextLabel" };
            _frame = showAsCard
                ? new FrameWithShadowEffect { HasShadow = true, CornerRadius = (float)Application.Current.Resources["CardsCornerRadius"] }
                : new Frame { HasShadow = false, CornerRadius = 0 };
            _frame.Padding = 16;
            _frame.Content = new StackLayout { Spacing = 4, Children = { _titleLabel, _textLabel } };
            Content = _frame;
            TouchableLayout = _frame;
        }

        public PromoStarterViewModel ViewModel { get; }

        public Starter PromoStarter
        {
            get => (Starter)GetValue(PromoStarterProperty);
            set => SetValue(PromoStarterProperty, value);
        }

        void UpdatePromoStarter(Starter starter)
        {
            ViewModel.Promo = starter;
            _titleLabel.Text = starter?.Title;
            _titleLabel.IsVisible = !string.IsNullOrEmpty(starter?.Title);
            _textLabel.Text = starter?.Text;
            _frame.BackgroundColor = string.IsNullOrEmpty(starter?.PrimaryColor)
                ? (Color)Application.Current.Resources["WhiteColor"]
                : Color.FromHex(starter.PrimaryColor);
        }
    }
}
