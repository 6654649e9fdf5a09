/*
 * Shows a food-swap page that builds one category layout per top-level choice of the view model's
 * workflow and keeps the page title in step with the view model. Property changes are handled on
 * the main thread: a Workflow change triggers category rendering, a TitleText change replaces the
 * title. Each category receives the choices of its matching follow-up dialog.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public partial class FoodSwapPage : BDContentPage<FoodSwapPageViewModel>
    {
        public FoodSwapPage()
        {
            this.InitializeComponent();
            // Initial title from resources, replaced whenever TitleText changes.
            this.PageTitle = AppResources.FoodSwapTitle;
            this.HasBackButton = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // Both branches touch UI state, so the work is posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.PropertyName == nameof(this.ViewModel.Workflow))
                {
                    RenderFoodCategories();
                }
                else if (e.PropertyName == nameof(this.ViewModel.TitleText))
                {
                    this.PageTitle = this.ViewModel.TitleText;
                }
            });
        }

        private void RenderFoodCategories()
        {
            // Categories are built once; later Workflow changes keep the existing layouts.
            if (this.CategoriesContainer.Children.Count > 0)
            {
                return;
            }
            // Nothing is added here, so the container stays empty and a later Workflow change can
            // still render.
            if (this.ViewModel.Workflow == null || this.ViewModel.Workflow.Root == null || this.ViewModel.Workflow.Root.Choices == null || this.ViewModel.Workflow.Root.Choices.Count == 0)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var choice in this.ViewModel.Workflow.Root.Choices)
                {
                    // Stays empty when FollowUpId is blank or no dialog matches.
                    var dialogChoices = new System.Collections.Generic.List<LANBEREX.Docstore.Content.DynamicChoice>();
                    if (!string.IsNullOrEmpty(choice.FollowUpId))
                    {
                        foreach (var dialog in this.ViewModel.Workflow.Dialogs)
                        {
                            // The first dialog with a matching ContentId wins.
                            if (dialog.ContentId == choice.FollowUpId)
                            {
                                dialogChoices = dialog.Choices;
                                break;
                            }
                        }
                    }
                    // Every category shares the article command and the page's scroll view.
                    this.CategoriesContainer.Children.Add(new FoodCategoryLayout(choice, dialogChoices, this.ViewModel.ViewFoodSwapArticleCommand, this.MainScrollView));
                }
            });
        }
    }
}
