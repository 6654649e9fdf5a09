using System.Collections.Generic;
using System.Windows.Input;
using LANBEREX.Docstore.Content;
using Pelnoro.Components;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    /// <summary>
    /// A food category of the food swap page: its name, and under it, while it is open, its foods
    /// (FoodSubCategoryLayout), each of which runs the clicked command. A tap on the name opens or
    /// closes the category and scrolls the page to it.
    /// </summary>
    public class FoodCategoryLayout : StackLayout
    {
        readonly StackLayout _subCategories;
        readonly BDImage _chevron;
        readonly ScrollView _scrollView;

        public FoodCategoryLayout(DynamicChoice category, List<DynamicChoice> subCategories, ICommand clickedCommand, ScrollView scrollView)
        {
            _scrollView = scrollView;
            Spacing = 0;

            var label = new BDLabel
            {
                Text = category?.PlainText,
                Style = (Style)Application.Current.Resources["Header4Style"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
                AutomationId = "FoodCategoryLabel"
            };
            _chevron = new BDImage { Source = "md_arrow_down.svg", WidthRequest = 20, HeightRequest = 10, VerticalOptions = LayoutOptions.Center };
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20),
                Children = { label, _chevron }
            };
            header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Toggle) });

            _subCategories = new StackLayout { Spacing = 0, IsVisible = false };
            for (var i = 0; i < subCategories.Count; i++)
            {
                _subCategories.Children.Add(new FoodSubCategoryLayout(subCategories[i], clickedCommand, i < subCategories.Count - 1));
            }

            Children.Add(header);
            Children.Add(_subCategories);
            Children.Add(new BoxView { BackgroundColor = (Color)Application.Current.Resources["Gray2Color"], HeightRequest = 1 });
        }

        void Toggle()
        {
            _subCategories.IsVisible = !_subCategories.IsVisible;
            _chevron.Rotation = _subCategories.IsVisible ? 180 : 0;
            if (_subCategories.IsVisible)
            {
                _scrollView?.ScrollToAsync(this, ScrollToPosition.Start, true);
            }
        }
    }
}
