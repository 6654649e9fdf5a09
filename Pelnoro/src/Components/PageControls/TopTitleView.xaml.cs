/*
 * Backs a title header view whose bindable properties push each new value straight into named XAML
 * elements: the title label, the promo container and the main container. Each property's change
 * callback casts the bindable object back to TopTitleView and calls a small private updater, so
 * the visual state follows both bindings and direct sets. The promo area works as a list, where
 * assigning Children appends a tile and RemoveAllChildren empties it.
 */
using Pelnoro.Components.Content;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelnoro.Components.PageControls
{
    public partial class TopTitleView : ContentView
    {
        public TopTitleView()
        {
            // Builds TitleLabel, PromoContainer and MainContainer from the XAML, which every
            // private updater below writes to.
            InitializeComponent();
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title)
                                                                                        , typeof(string)
                                                                                        , typeof(TopTitleView)
                                                                                        , defaultValue: null
                                                                                        , propertyChanged: (bindable, oldV, newV) => { (bindable as TopTitleView)?.UpdateTitle((string)newV); });
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Only the label text is updated here, while Title's stored value stays in the property
        /// system, so reading Title returns what was set.
        /// </summary>
        void UpdateTitle(string newT)
        {
            TitleLabel.Text = newT;
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor)
                                                                                       , typeof(Color)
                                                                                       , typeof(TopTitleView)
                                                                                       , defaultValue: null
                                                                                       , propertyChanged: (bindable, oldV, newV) => { (bindable as TopTitleView)?.UpdateTitleColor((Color)newV); });
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        void UpdateTitleColor(Color newT)
        {
            TitleLabel.TextColor = newT;
        }

        public static readonly BindableProperty IsPromoVisibleProperty = BindableProperty.Create(nameof(IsPromoVisible)
                                                                                    , typeof(bool)
                                                                                    , typeof(TopTitleView)
                                                                                    , defaultValue: null
                                                                                    , propertyChanged: (bindable, oldV, newV) => { (bindable as TopTitleView)?.UpdatePromoVisiblity((bool)newV); });
        public bool IsPromoVisible
        {
            get => (bool)GetValue(IsPromoVisibleProperty);
            set => SetValue(IsPromoVisibleProperty, value);
        }

        /// <summary>
        /// Shows or hides the whole promo container, including any tiles added through Children.
        /// </summary>
        void UpdatePromoVisiblity(bool newT)
        {
            PromoContainer.IsVisible = newT;
        }

        /// <summary>
        /// This holds a single PromoStarterTile, not a collection. Setting it to tile A and then
        /// tile B leaves both A and B in PromoContainer, because the callback only appends.
        /// </summary>
        public static BindableProperty ChildrenProperty = BindableProperty.Create(nameof(Children),
                                                             typeof(PromoStarterTile),
                                                             typeof(TopTitleView),
                                                             null,
                                                             BindingMode.OneWay,
                                                             null,
                                                             (bindable, oldValue, newValue) =>
                                                                     (bindable as TopTitleView)?.AddChildren((PromoStarterTile)newValue));
        public PromoStarterTile Children
        {
            get => (PromoStarterTile)GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }

        /// <summary>
        /// Appends only: earlier tiles leave the container only through RemoveAllChildren.
        /// </summary>
        void AddChildren(PromoStarterTile newT)
        {
            PromoContainer.Children.Add(newT);
        }

        /// <summary>
        /// The default is Transparent, and the change callback runs only when the value differs, so
        /// MainContainer keeps its XAML color until another color is set.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color)
                                                                                             , typeof(TopTitleView)
                                                                                             , Color.Transparent
                                                                                             , propertyChanged: (bindable, oldV, newV) => { (bindable as TopTitleView)?.UpdateBackgroundColor((Color)newV); });
        /// <summary>
        /// Hides the inherited BackgroundColor with new, so the color lands on MainContainer rather
        /// than on the view itself. Code that sets the color through a base VisualElement reference
        /// reaches the inherited property instead and bypasses this.
        /// </summary>
        public new Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        void UpdateBackgroundColor(Color newT)
        {
            MainContainer.BackgroundColor = newT;
        }

        public void RemoveAllChildren()
        {
            // The null-conditional steps let this run before PromoContainer exists without
            // throwing. It does not reset the Children property, so assigning the same tile again
            // fires no change callback and the tile is not re-added.
            PromoContainer?.Children?.Clear();
        }
    }
}
