/*
 * Code-behind for a home page that binds each tool tile to a view model command, fills tile and
 * section texts from localized resources, and shows bookmark categories and content library text.
 * The constructor wires the commands once. OnAppearing sets the texts, reveals optional tiles,
 * writes the tool count into the tools title, renders bookmarks and library text, and then sets
 * IsPageLoaded. After that, view model property changes re-render only the affected section.
 */
using System.Linq;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RalrenorHome : BDContentPage<RalrenorHomeViewModel>
    {
        /// <summary>
        /// Set to true at the end of OnAppearing and not reset in OnDisappearing; it gates library
        /// text refreshes driven by ContentDesription changes.
        /// </summary>
        public bool IsPageLoaded
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at one for a tile that is always counted, adds one for each optional feature flag
        /// that is true, and subtracts one if reminders are off. For example, with CDE and
        /// Nutrition available and reminders unavailable, the result is 1 + 2 - 1 = 2; with all
        /// eight optional flags true and reminders on, it is 9.
        /// </summary>
        private int CalculateToolNumber()
        {
            int toolNumber = 1; //Pre loaded tool count.
        
            if (ViewModel.IsCDEAvailable)
            {
                toolNumber++;
            }

            if (ViewModel.IsNutritionAvailable)
            {
                toolNumber++;
            }

            if (ViewModel.IsMealSetAvailable)
            {
                toolNumber++;
            }

            if(ViewModel.IsDiGAProgramAvailable)
            {
                toolNumber++;
            }
            if (ViewModel.IsRecipeSearchAvailable)
            {
                toolNumber++;
            }

            if(ViewModel.IsLearnSearchAvailable)
            {
                toolNumber++;
            }
            
            if (ViewModel.IsDiabetesQandAAvailable)
            {
                toolNumber++;
            }
            if (ViewModel.IsHealthierOptionsAvailable)
            {
                toolNumber++;
            }
            if (!ViewModel.IsReminderAvailable)
            {
                //By default is available so we count it out.
                toolNumber--;
            }

            return toolNumber;
        }

        public RalrenorHome() : base(false, Color.White, false)
        {
            InitializeComponent();
            ContainerView = RalrenorHomeScrollView;
            DisplayFloatingButton();
            //Force nav, the page is the top lvl
            ShowBottomNav = true;
            // The inset is applied only when the sub-onboarding tray is hidden at construction
            // time; later changes to the tray's visibility are not picked up here.
            UseSafeAreaInset = !SubOnboardingTray.IsVisible;

            // Commands are read from ViewModel here, so the view model must already exist when the
            // page is constructed.
            DiGAProgramTile.ClickedCommand = ViewModel.GoToProgramHomepageCommand;
            RemindersTile.ClickedCommand = ViewModel.GoToRemindersCommand;
            CDEFinderTile.ClickedCommand = ViewModel.GoToFindCDECommand;
            FoodSwapTile.ClickedCommand = ViewModel.GoToFoodSwapCommand;
            MealSetTile.ClickedCommand = ViewModel.GoToMealSetCommand;
            RecipeSearchTile.ClickedCommand = ViewModel.GoToRecipesCommand;
            NutritionFinderTile.ClickedCommand = ViewModel.GoToNutritionCommand;
            QnATile.ClickedCommand = ViewModel.GoToQnACommand;
            LearnContentFinderTile.ClickedCommand = ViewModel.GoLearnSearchCommand;
            ContentLibraryTile.ClickedCommand = ViewModel.GotoContentLibraryCommand;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RemindersTile.Text = AppResources.RalrenorToolReminder;
            CDEFinderTile.Text = AppResources.RalrenorToolCDEFinder;
            FoodSwapTile.Text = AppResources.RalrenorToolFoodSwap;
            MealSetTile.Text = AppResources.RalrenorToolMealSet;

            // Optional tiles are only ever shown here, never hidden, so a tile stays visible once
            // shown. When either of these two tiles appears, FoodSwapTile's margin is cleared to
            // 0.
            if (ViewModel.IsMealSetAvailable)
            {
                MealSetTile.IsVisible = true;
                FoodSwapTile.Margin = 0;
            }

            if(ViewModel.IsDiGAProgramAvailable)
            {
                DiGAProgramTile.IsVisible = true;
                FoodSwapTile.Margin = 0;
                DiGAProgramTile.Text = AppResources.RalrenorToolDiGAProgram;
            }
            RecipeSearchTile.Text = AppResources.RalrenorToolRecipeSearch;
            NutritionFinderTile.Text = AppResources.RalrenorToolNutrition;
            QnATile.Text = AppResources.RalrenorToolQnA;
            LearnContentFinderTile.Text = AppResources.RalrenorToolSearchLearn;
            
            BookmarksTitle.Text = AppResources.RalrenorBookmarksTitle;
            FaqsTitle.Text = AppResources.RalrenorFAQTitle;
            int toolCount = CalculateToolNumber();
            // The localized title is a format string, and the computed tool count fills its first
            // placeholder.
            ToolsTitle.Text = string.Format(AppResources.RalrenorToolsTitle, toolCount);

            RenderBookmarks();
            RenderContentLibraryText();
            // Set last, so ContentDesription changes that arrive before this first render are
            // ignored.
            IsPageLoaded = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == nameof(ViewModel.SavedContent))
            {
                RenderBookmarks();
            }

            // Before the page has loaded, the change is dropped because OnAppearing renders the
            // library text itself.
            if(e.PropertyName == nameof(ViewModel.ContentDesription))
            {
                if (!IsPageLoaded)
                {
                    //Revent frist API trigger to overide loding from cache with nothing
                    //In case the page taks a bit longer to load.
                    return;
                }
                RenderContentLibraryText();
            }
        }
    
        private void RenderBookmarks()
        {
            // Marshals the rebuild to the main thread so that layout changes run there even when a
            // property change triggers them.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The list is rebuilt from scratch on every call, so repeated calls never
                // duplicate entries.
                BookmarksList.Children.Clear();
                BookmarksContainer.IsVisible = true;

                // A null or empty collection hides the whole bookmarks section instead of showing
                // an empty list.
                if (ViewModel.SavedContent == null || ViewModel.SavedContent.Count == 0)
                {
                    BookmarksContainer.IsVisible = false;
                    return;
                }
                
                foreach (var item in ViewModel.SavedContent)
                {
                    var view = new Components.Content.BookmarkCategory
                    {
                        Category = item,
                        AutomationId = "BookmarkCategory",
                        Padding = new Thickness(0, 20, 10, 20)
                    };
                    // Every category shares the same command, and it receives the category through
                    // the view's own binding.
                    view.ClickedCommand = ViewModel.GoToBookmarksCommand;
                    BookmarksList.Children.Add(view);

                    // A one-pixel divider follows every category, including the last one.
                    BookmarksList.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["Gray2Color"], HorizontalOptions = LayoutOptions.FillAndExpand });
                }
            });
        }

        private void RenderContentLibraryText()
        {
            // The current description is passed unchanged to the tile, which is responsible for
            // rendering it.
            ContentLibraryTile.UpdatData(ViewModel.ContentDesription);
        }
    }
}
