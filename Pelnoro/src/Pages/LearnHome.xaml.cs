/*
 * Builds the learning home screen from its view model by adding one tile per curriculum and a
 * titled list of recommended articles to two containers. Taps on those tiles are passed back to
 * view model commands. Rendering runs when the page appears and again whenever IsReady changes, so
 * it can run several times. Each render step therefore checks the existing children before adding
 * anything. The spinner shows for as long as the view model is not ready.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Pelnoro.Components;
using Pelnoro.Components.Content;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages {

    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LearnHome : BDContentPage<LearnHomeViewModel> {

        public LearnHome () : base (false, Color.White, false) {
            InitializeComponent ();

            ContainerView = MainScrollView;
            DisplayFloatingButton ();
            ShowBottomNav = true;
            // This is evaluated once at construction, so later changes to the onboarding tray's
            // visibility do not update the inset.
            UseSafeAreaInset = !SubOnboardingTray.IsVisible;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        protected override void OnAppearing () {
            base.OnAppearing ();
            // This handles a view model that became ready before the page appeared, when the
            // IsReady change would already have fired with nothing rendered.
            if (ViewModel.IsReady) {
                Render ();
            }
            IsSpinnerShowing = !ViewModel.IsReady;
        }

        protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e) {
            base.OnViewModelPropertyChanged (sender, e);
            // Only IsReady triggers rendering here; any other property change is left to the base
            // handler.
            if (e.PropertyName == "IsReady") {
                // The property change may be raised off the UI thread, and rendering edits the
                // children of visual containers, so both steps are posted to the main thread.
                Device.BeginInvokeOnMainThread (() => {
                    if (ViewModel.IsReady) {
                        Render ();
                    }
                    IsSpinnerShowing = !ViewModel.IsReady;
                });
            }
        }

        void Render () {
            RenderCurriculums ();
            RenderRecommendedArticles ();
        }

        void RenderCurriculums () {
            if (ViewModel.Curriculumns != null && ViewModel.Curriculumns.Count > 0) {
                foreach (TopicPlanGroup group in ViewModel.Curriculumns) {
                    // Tiles are matched by ContentId to avoid duplicates. For example, if a second
                    // render sees curriculums A, B and C while tiles for A and B already exist,
                    // only a tile for C is appended at the end.
                    bool alreadyRendered = false;
                    foreach (View child in CurriculumsContainer.Children) {
                        if (child is CurriculumSummaryTile existingTile && existingTile.Curriculum.ContentId == group.ContentId) {
                            alreadyRendered = true;
                            break;
                        }
                    }
                    if (alreadyRendered) {
                        continue;
                    }
                    CurriculumSummaryTile curriculumTile = new CurriculumSummaryTile (false) {
                        Curriculum = group,
                        Margin = new Thickness (0, 0, 0, 0),
                        Padding = new Thickness (0),
                        AutomationId = "CurriculumTile",
                    };
                    curriculumTile.Clicked += ViewCurriculumDetails;
                    CurriculumsContainer.Children.Add (curriculumTile);
                }
            }
        }

        void RenderRecommendedArticles () {
            if (!ViewModel.IsReccomendedForYouAvailable) {
                return;
            }
            if (ViewModel.RecommendedArticles != null && ViewModel.RecommendedArticles.Count > 0) {
                // If any article tile exists, the whole section (spacer, title and tiles) was
                // built earlier and is skipped, so articles added after the first render never
                // appear.
                foreach (View child in RecommendedContentContainer.Children) {
                    if (child is ArticleSummaryTile) {
                        return;
                    }
                }
                // Add some space between the curriculum summary tiles and the recommendation tiles
                RecommendedContentContainer.Children.Add (new BoxView () { HeightRequest = 24 });
                RecommendedContentContainer.Children.Add (new BDLabel () {
                    Text = AppResources.RecommendedForYouTitle,
                    Style = (Style) Application.Current.Resources["Header3Style"],
                    AutomationId = "RecommendedForYouTitle",
                });

                foreach (ContentThumbnail article in ViewModel.RecommendedArticles) {
                    ArticleSummaryTile articleTile = new ArticleSummaryTile {
                        Article = article,
                        Padding = new Thickness (0, 12, 0, 0),
                    };
                    // The command calls ViewArticleDetails with whatever parameter the tile
                    // supplies when it runs it.
                    articleTile.Command = new Command (ViewArticleDetails);
                    RecommendedContentContainer.Children.Add (articleTile);
                }
            }
        }

        /// <summary>
        /// Only CurriculumSummaryTile senders are forwarded, and their bound TopicPlanGroup becomes
        /// the command parameter.
        /// </summary>
        void ViewCurriculumDetails (object sender, EventArgs args) {
            if (sender is CurriculumSummaryTile) {
                ViewModel.ViewCurriculumDetailsCommand.Execute (((CurriculumSummaryTile) sender).Curriculum);
            }
        }

        void ViewArticleDetails (object article) {
            // A parameter that is not a ContentThumbnail, including null, is silently ignored.
            if (article is ContentThumbnail) {
                ViewModel.ViewArticleDetailsCommand.Execute (article as ContentThumbnail);
            }
        }
    }
}
