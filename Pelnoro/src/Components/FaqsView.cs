/*
 * Binds a vertical stack as a bindable layout to the context's Faqs and builds each row from a
 * template: a padded title label, a tap recognizer and a one-unit divider below it.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// The FAQs of its binding context's Faqs, one title a row; a tap runs the context's
    /// GotoFAQCommand with the FAQ.
    /// </summary>
    public class FaqsView : ContentView
    {
        public FaqsView()
        {
            var list = new StackLayout { Spacing = 0 };
            BindableLayout.SetItemTemplate(list, new DataTemplate(() =>
            {
                var title = new BDLabel { Padding = new Thickness(0, 16), AutomationId = "FaqTitle" };
                title.SetBinding(Label.TextProperty, "Title");
                var tap = new TapGestureRecognizer();
                // Inside the template the binding context is the FAQ itself, so the command is
                // found through this view's BindingContext by source, while the "." binding passes
                // the FAQ as parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.GotoFAQCommand", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                title.GestureRecognizers.Add(tap);
                return new StackLayout
                {
                    Spacing = 0,
                    Children = { title, new BoxView { HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["Gray2Color"] } }
                };
            }));
            list.SetBinding(BindableLayout.ItemsSourceProperty, "Faqs");
            Content = list;
        }
    }
}
