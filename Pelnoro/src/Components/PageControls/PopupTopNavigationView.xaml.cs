/*
 * Header bar for popups, built from a compiled XAML layout. Bindable properties on the view push
 * their values into named child controls (a title label, an action button, a home button, a border
 * and a main container) through propertyChanged callbacks. The action button's icon comes from the
 * back or close flag. Its command comes from ActionCommand, which is also handed to the button as
 * its ClickedCommand. Clicks on the action button are observed here as well, so the command can
 * still run when the button holds a different command.
 */
using System;
using System.Windows.Input;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils;
using Pelnoro.Components.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.PageControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupTopNavigationView : ContentView
    {
        public BindableProperty ShowCloseButtonProperty = BindableProperty.Create(nameof(ShowCloseButton), typeof(bool), typeof(PopupTopNavigationView), propertyChanged: (bindable, oldV, newV) =>
        {
            ((PopupTopNavigationView)bindable).UpdateShowCloseButton((bool)oldV, (bool)newV);
        }, defaultBindingMode: BindingMode.OneWay);


        public BindableProperty ShowBackButtonProperty = BindableProperty.Create(nameof(ShowBackButton), typeof(bool), typeof(PopupTopNavigationView), propertyChanged: (bindable, oldV, newV) =>
        {
            ((PopupTopNavigationView)bindable).UpdateShowBackButton((bool)oldV, (bool)newV);
        }, defaultBindingMode: BindingMode.OneWay);

        public BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(PopupTopNavigationView), propertyChanged: (bindable, oldV, newV) =>
        {
            ((PopupTopNavigationView)bindable).UpdateBackgroundColor((Color)oldV, (Color)newV);
        }, defaultBindingMode: BindingMode.OneWay);

        public PopupTopNavigationView()
        {
            // InitializeComponent creates ActionButton, border and the other named controls, so it
            // has to run before the click handler is attached below.
            InitializeComponent();

            ActionButton.Clicked += HandleActionButtonClicked;
            // The border starts hidden to match IsBorderVisible's default of false, since
            // propertyChanged does not fire for a property's default value.
            border.IsVisible = false;
        }

        void HandleActionButtonClicked(object sender, EventArgs args)
        {
            BDNavigationEnum bDNavigation = BDNavigationEnum.NONE;
            // Back takes precedence when both flags are set. With neither flag set, a click does
            // nothing here.
            if (ShowBackButton)
            {
                bDNavigation = BDNavigationEnum.BACK;
            }
            else if (ShowCloseButton)
            {
                bDNavigation = BDNavigationEnum.CLOSE;
            }

            if (bDNavigation != BDNavigationEnum.NONE)
            {
                // The command always receives a null parameter. It runs here only when the button
                // does not already run it through its ClickedCommand.
                if (ActionButton.ClickedCommand != ActionCommand)
                {
                    ActionCommand?.Execute(null);
                }
            }
        }

        public ICommand ActionCommand
        {
            get => GetValue(ActionCommandProperty) as ICommand;
            set => SetValue(ActionCommandProperty, value);
        }

        /// <summary>
        /// Two-way and null by default; its callback mirrors every new value onto
        /// ActionButton.ClickedCommand.
        /// </summary>
        public static BindableProperty ActionCommandProperty = BindableProperty.Create(nameof(ActionCommand), typeof(ICommand), typeof(PopupTopNavigationView), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            ((PopupTopNavigationView)bindable).UpdateActionCommand((ICommand)oldValue, (ICommand)newValue);
        });

        protected virtual void UpdateActionCommand(ICommand oldValue, ICommand newValue)
        {
            if (newValue != oldValue)
            {
                // A null new value is passed on to the button as well.
                ActionButton.ClickedCommand = newValue;
            }
        }

        void UpdateShowCloseButton(bool oldV, bool newV)
        {
            // Writing the same value back does not loop, because BindableObject raises
            // propertyChanged only when the stored value actually changes.
            ShowCloseButton = newV;
            // The action button carries a single icon, so turning this flag off clears it even
            // when ShowBackButton is true; the icon reflects whichever flag changed last.
            ActionButton.Source = (ShowCloseButton) ? "icon_close.svg" : null;
        }

        void UpdateShowBackButton(bool oldV, bool newV)
        {
            ShowBackButton = newV;
            // Mirrors the close case with the back arrow icon; setting false clears the icon
            // regardless of ShowCloseButton.
            ActionButton.Source = (ShowBackButton) ? "md_arrow_back.svg" : null;
        }

        /// <summary>
        /// Title changes go through the static UpdateText callback, which writes straight to
        /// TitleLabel.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(
        propertyName: "Title",
        returnType: typeof(string),
        declaringType: typeof(PopupTopNavigationView),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: UpdateText);

        public ICommand HomeCommand
        {
            get => GetValue(HomeCommandProperty) as ICommand;
            set => SetValue(HomeCommandProperty, value);
        }

        public static BindableProperty HomeCommandProperty = BindableProperty.Create(nameof(HomeCommand), typeof(ICommand), typeof(PopupTopNavigationView), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            ((PopupTopNavigationView)bindable).UpdateHomeCommand((ICommand)oldValue, (ICommand)newValue);
        });

        protected virtual void UpdateHomeCommand(ICommand oldValue, ICommand newValue)
        {
            if (newValue != oldValue)
            {
                // The home button runs HomeCommand through its own ClickedCommand; no click
                // handler is attached for it here.
                homeBtn.ClickedCommand = newValue;
            }
        }

        public string Title
        {
            get => (string)(GetValue(TitleProperty));
            set => SetValue(TitleProperty, value);
        }

        void UpdateTitle(string oldV, string newV)
        {
            TitleLabel.Text = Title = newV;
        }

        public bool IsBorderVisible
        {
            get => (bool)GetValue(IsBorderVisibleProperty);
            set => SetValue(IsBorderVisibleProperty, value);
        }

        void UpdateBorderVisibility(object oldV, object newV)
        {
            // Reads the property rather than newV; by the time propertyChanged runs the new value
            // is already stored, so both give the same result.
            border.IsVisible = IsBorderVisible;
        }

        public static BindableProperty IsBorderVisibleProperty = BindableProperty.Create(nameof(IsBorderVisible), typeof(bool), typeof(PopupTopNavigationView), false, BindingMode.TwoWay, null, (bindable, oldV, newV) =>
        {
            ((PopupTopNavigationView)bindable).UpdateBorderVisibility(oldV, newV);
        });

        static private void UpdateText(BindableObject bindable, object oldT, object newT)
        {
            var oldV = oldT as string;
            var newV = newT as string;

            // A null old value always updates the label. Otherwise the text must differ: old
            // "Settings" and new "Profile" set the label to "Profile", while assigning "Profile"
            // again is skipped.
            if (oldV == null || !oldV.Equals(newV))
            {
                var view = bindable as PopupTopNavigationView;
                view.TitleLabel.Text = newV;
            }
        }

        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        public bool ShowBackButton
        {
            get => (bool)GetValue(ShowBackButtonProperty);
            set => SetValue(ShowBackButtonProperty, value);
        }

        void UpdateBackgroundColor(Color oldV, Color newV)
        {
            // Applies the inherited VisualElement background to the view itself and to
            // MainContainer, so the outer view and its container show the same color.
            BackgroundColor = newV;
            MainContainer.BackgroundColor = newV;
        }

    }
}
