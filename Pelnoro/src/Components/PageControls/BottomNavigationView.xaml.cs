/*
 * Builds the bottom navigation bar as a row of icon buttons, each tied to a page view model type.
 * A click runs the bound ButtonPressedCommand with that icon's view model type as its parameter.
 * SetActiveNavIcon then highlights the icon whose type matches the current page and greys out the
 * rest. The goals icon is only added when the app configuration enables it.
 */
using System;
using System.Windows.Input;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;
using Pelnoro.Components.Buttons;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Config;
using Pelnoro.Utils;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.PageControls
{
    /// <summary>
    /// Bottom navigation view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomNavigationView : ContentView
    {
        /// <summary>
        /// Bindable command that receives the view model type of a clicked icon. The change
        /// callback passes the old and new commands to UpdateNavButtonPressedCommand.
        /// </summary>
        public static BindableProperty ButtonPressedCommandProperty = BindableProperty.Create(
        nameof(ButtonPressedCommand),
        typeof(ICommand),
        typeof(BottomNavigationView),
        null,
        BindingMode.TwoWay,
        null,
        (bindable, oldV, newV) => ((BottomNavigationView)bindable).UpdateNavButtonPressedCommand((ICommand)oldV, (ICommand)newV));

        public BottomNavigationView()
        {
            InitializeComponent();

            // Phones with a notch get a taller bar of 100 units.
            if (DeviceUtils.GetPhoneType() == PhoneType.IPHONE_NOTCH)
            {
                MainLayout.HeightRequest = 100;
            }

            // The order of these calls sets the left-to-right order of the icons. When goals are
            // enabled, the goals icon becomes the third of five; otherwise there are four icons.
            AddIcon(typeof(DashboardHomeViewModel), "nav_icon_home_off.svg", "nav_icon_home.svg", AppResources.DataBottomNav, "dashboardButton");
            AddIcon(typeof(LearnHomeViewModel), "nav_icon_learn_off.svg", "nav_icon_learn.svg", AppResources.LearnBottomNav, "learnButton");
            if (IsGoalsEnabled())
            {
                AddIcon(typeof(GoalsHomeViewModel), "nav_icon_goals_off.svg", "nav_icon_goals.svg", AppResources.GoalsBottomNav, "goalsButton");
            }
            AddIcon(typeof(RalrenorHomeViewModel), "nav_icon_discover_off.svg", "nav_icon_discover.svg", AppResources.DiscoverBottomNav, "chatButton");
            AddIcon(typeof(SettingsHomeViewModel), "nav_icon_profile_off.svg", "nav_icon_profile.svg", AppResources.ProfileBottomNav, "SettingsButton");
        }

        /// <summary>
        /// Each icon starts inactive: Source is the inactive image and the tint is Gray1Color.
        /// Size, tint and label style come from application resources, so each key must exist with
        /// the cast type or this throws. An empty automationID falls back to the label.
        /// </summary>
        void AddIcon(Type viewModelType, string imgSource, string activeImgSource, string label, string automationID = "")
        {
            var iconButton = new BottomNavIcon
            {
                PageViewModelType = viewModelType,
                Source = imgSource,
                ActiveImageSrc = activeImgSource,
                InactiveImageSrc = imgSource,
                WidthRequest = (double)Application.Current.Resources["NavIconDimension"],
                HeightRequest = (double)Application.Current.Resources["NavIconDimension"],
                Label = label,
                ActiveImageLabel = label,
                TintColor = (Color)Application.Current.Resources["Gray1Color"],
                LabelStyle = (Style)Application.Current.Resources["BottomNavLabel"],
                AutomationId = string.IsNullOrEmpty(automationID) ? label : automationID
            };

            iconButton.Clicked += IconClickedHandler;
            IconsLayout.Children.Add(iconButton);
            // A grow of 1 on every icon makes them share the bar's width equally.
            FlexLayout.SetGrow(iconButton, 1);
        }

        /// <summary>
        /// Nothing happens when no command is bound or the sender is not a BottomNavIcon.
        /// </summary>
        void IconClickedHandler(object sender, EventArgs args)
        {
            if (sender is BottomNavIcon)
            {
                ButtonPressedCommand?.Execute(((BottomNavIcon)sender).PageViewModelType);
            }
        }

        /// <summary>
        /// Runs the same command with LogDataViewModel as the target instead of an icon's type.
        /// </summary>
        void LogDataClickedHandler(object sender, EventArgs args)
        {

            ButtonPressedCommand?.Execute(typeof(LogDataViewModel));
        }

        public ICommand ButtonPressedCommand
        {
            get
            {
                return (ICommand)GetValue(ButtonPressedCommandProperty);
            }
            set
            {
                SetValue(ButtonPressedCommandProperty, value);
            }
        }

        void UpdateNavButtonPressedCommand(ICommand oldCommand, ICommand newCommand)
        {
            ButtonPressedCommand = newCommand;
        }

        /// <summary>
        /// Matching uses exact Type equality, so a derived view model type highlights nothing. If
        /// no icon matches, for example GoalsHomeViewModel while goals are disabled, every icon
        /// ends up inactive.
        /// </summary>
        public void SetActiveNavIcon(Type activePageViewModel)
        {
            foreach (var child in IconsLayout.Children)
            {
                if (child is BottomNavIcon)
                {
                    var childIcon = (BottomNavIcon)child;
                    if (childIcon.PageViewModelType == activePageViewModel)
                    {
                        childIcon.IsActive = true;
                        childIcon.Source = childIcon.ActiveImageSrc;
                        childIcon.LabelFontAttributes = FontAttributes.Bold;
                        childIcon.Label = childIcon.ActiveImageLabel;
                        childIcon.TintColor = (Color)Application.Current.Resources["Primary1Color"];
                        childIcon.TextColor = (Color)Application.Current.Resources["Primary1Color"];
                    }
                    else
                    {
                        childIcon.IsActive = false;
                        childIcon.Source = childIcon.InactiveImageSrc;
                        childIcon.LabelFontAttributes = FontAttributes.None;
                        childIcon.TintColor = (Color)Application.Current.Resources["Gray1Color"];
                        childIcon.TextColor = (Color)Application.Current.Resources["Gray1Color"];
                    }
                }
            }
        }

        /// <summary>
        /// Reads the "goals-enabled" flag through the IoC registry. A missing flag counts as false.
        /// </summary>
        public bool IsGoalsEnabled()
        {
            var configBuilder = IoCRegistry.Locate<IConfigBuilder>();
            var appConfig = configBuilder.GetAppConfiguration();
            return appConfig.GetBool("goals-enabled", false);
        }
    }

    /// <summary>
    /// Carries per-icon navigation state: the target view model type and the active and inactive
    /// images and label that SetActiveNavIcon switches between.
    /// </summary>
    class BottomNavIcon : BDImageButton
    {
        public Type PageViewModelType;
        public bool IsActive;
        public string ActiveImageSrc;
        public string InactiveImageSrc;
        public string ActiveImageLabel;
    }
}
