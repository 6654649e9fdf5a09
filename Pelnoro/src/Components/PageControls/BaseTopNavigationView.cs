using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelnoro.Components.PageControls
{
    /// <summary>
    /// Base of a page's top bar: title, subtitle and whether it has a back button, each change
    /// handed to an Update method that the derived bar draws with. The bar's buttons run
    /// ButtonPressedCommand with the navigation they ask for.
    /// </summary>
    public abstract class BaseTopNavigationView : ContentView, IDisposable
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseTopNavigationView), null,
            propertyChanged: (bindable, oldV, newV) => ((BaseTopNavigationView)bindable).UpdateTitle((string)oldV, (string)newV));

        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(BaseTopNavigationView), null,
            propertyChanged: (bindable, oldV, newV) => ((BaseTopNavigationView)bindable).UpdateSubtitle((string)oldV, (string)newV));

        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create(nameof(HasBackButton), typeof(bool), typeof(BaseTopNavigationView), true,
            propertyChanged: (bindable, oldV, newV) => ((BaseTopNavigationView)bindable).UpdateHasBackButton((bool)oldV, (bool)newV));

        public static readonly BindableProperty ButtonPressedCommandProperty = BindableProperty.Create(nameof(ButtonPressedCommand), typeof(ICommand), typeof(BaseTopNavigationView));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public bool HasBackButton
        {
            get => (bool)GetValue(HasBackButtonProperty);
            set => SetValue(HasBackButtonProperty, value);
        }

        public ICommand ButtonPressedCommand
        {
            get => (ICommand)GetValue(ButtonPressedCommandProperty);
            set => SetValue(ButtonPressedCommandProperty, value);
        }

        protected virtual void UpdateTitle(string oldTitle, string newTitle)
        {
        }

        protected virtual void UpdateSubtitle(string oldSubtitle, string newSubtitle)
        {
        }

        protected virtual void UpdateHasBackButton(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Lets go of the command; the derived bar detaches its own handlers.
        /// </summary>
        public virtual void Dispose()
        {
            ButtonPressedCommand = null;
        }
    }
}
