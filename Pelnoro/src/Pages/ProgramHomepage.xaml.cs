/*
 * Shows a program overview page whose content is filled in once its view model reports that it is
 * ready. The constructor sets up the page chrome. After that, changes to IsReady drive rendering
 * on the main thread: a ready model triggers Render, and the spinner shows only while the model is
 * not ready. Render adds at most one tile per curriculum ContentId to CurriculumContainer and
 * shows the current-topic section only when Topic is set. Tapping a tile sends its curriculum to
 * the view model's details command.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Components.Content;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramHomepage : BDContentPage<ProgramHomepageViewModel>
    {
        public ProgramHomepage()
        {
            InitializeComponent();
            HasBackButton = true;
            NavBorder.IsVisible = false;
            // The same gray resource colors both the safe area and the page, so the two areas
            // share one background color.
            SafeArea.BackgroundColor = BackgroundColor = (Color)Application.Current.Resources["Gray4Color"];
            // We want back button to appear next to header. So remove padding before it.
            Padding = new Thickness(0, 5, 0, 0);
            PageTitle = AppResources.DIGAProgramOverview;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            if (e.PropertyName == nameof(ViewModel.IsReady))
            {
                // View updates are posted to the main thread because the property-change
                // notification is not assumed to arrive on it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (ViewModel.IsReady)
                    {
                        Render();
                    }

                    // Runs whether or not rendering happened: IsReady false shows the spinner and
                    // leaves the views alone, and IsReady true renders first and then hides the
                    // spinner.
                    IsSpinnerShowing = !ViewModel.IsReady;
                });
            }
        }

        private void Render()
        {
            RenderCurriculums();

            if (ViewModel.Topic != null)
            {
                CurrentTopicLabel.IsVisible = true;
                CurrentTopicLayout.IsVisible = true;
            }
            else
            {
                CurrentTopicLabel.IsVisible = false;
                CurrentTopicLayout.IsVisible = false;
            }
        }

        private void RenderCurriculums()
        {
            // A null curriculum leaves the container untouched, including any tile added by an
            // earlier render.
            if (ViewModel.Curriculumn != null)
            {
                var curriculum = ViewModel.Curriculumn;
                bool contains = false;
                // Every ready notification re-renders, so this scan by ContentId stops duplicates;
                // a second ready event with the same curriculum adds no new tile.
                foreach (View child in CurriculumContainer.Children)
                {
                    if (child is CurriculumSummaryTile tile &&
                        tile.Curriculum.ContentId == curriculum.ContentId)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    CurriculumSummaryTile tile = new CurriculumSummaryTile(true)
                    {
                        Curriculum = curriculum,
                        Padding = new Thickness(0),
                        AutomationId = "CurriculumTile"
                    };
                    tile.Clicked += ViewCurriculumDetails;
                    CurriculumContainer.Children.Add(tile);
                }
            }
        }

        private void ViewCurriculumDetails(object sender, EventArgs args) 
        {
            // Only clicks from curriculum tiles are forwarded, and any other sender is ignored.
            if (sender is CurriculumSummaryTile tile)
            {
                ViewModel.ViewCurriculumDetailsCommand.Execute(tile.Curriculum);
            }
        }
    }
}
