/*
 * Builds the topic page's body in code once the view model reports it is ready, instead of binding
 * it in markup. Render clears ContentContainer and walks ViewModel.TopicContent in order, emitting
 * a label and a content view per item and matching starter and plan documents from
 * ViewModel.TopicDocs. It then appends a footer with an optional next-topic button and an overview
 * link, and finally sets the navigation bar title and progress subtitle. Every tap is routed back
 * to a view model command, either directly or through the two handlers at the bottom.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using FFImageLoading.Cache;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Components.Content;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramTopicHomepage : BDContentPage<ProgramTopicHomepageViewModel>
    {
        public ProgramTopicHomepage()
        {
            InitializeComponent();
            HasBackButton = true;
            NavBorder.IsVisible = false;
            // The chained assignment gives the safe area and the page itself the same gray
            // background.
            SafeArea.BackgroundColor = BackgroundColor = (Color)Application.Current.Resources["Gray4Color"];
            Padding = new Thickness(0, 5, 0, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// This event handler is called when a property on the ViewModel is updated.
        /// </summary>
        /// <param name="sender">BaseBDViewModel</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // Only IsReady changes trigger a render, and each one rebuilds the whole body.
            if (e.PropertyName == nameof(ViewModel.IsReady))
            {
                // The rebuild adds and removes views, so it is marshalled to the UI thread.
                // IsReady is read again inside the callback, so a value that turned false before
                // the callback runs renders nothing.
                Device.BeginInvokeOnMainThread(() => {
                    if (ViewModel.IsReady)
                    {
                        Render();
                    }
                });
            }
        }

        /// <summary>
        /// Used to render the page with ViewModel data
        /// </summary>
        private void Render()
        {
            RenderProgramTopicContent(ViewModel.TopicContent);
        }

        //Render the topics
        private void RenderProgramTopicContent(List<ProgramTopicItem> topics)
        {
            //Clear container
            ContentContainer.Children.Clear();
            // When topics is null, no items are drawn, but the footer and navigation texts below
            // are still set.
            if (topics != null)
            {
                // The counter starts at 1 and is compared with Count - 1, so with 4 topics only
                // items 1 and 2 are followed by a divider (1<3, 2<3, 3<3 fails). With 1 or 2
                // topics, no divider is drawn at all.
                int itemCount = 1;
                foreach (ProgramTopicItem topic in topics)
                {
                    //Add labels
                    if (topic.ContentType != null)
                    {
                        // Any item with a non-null ContentType gets a step label, including types
                        // not handled below. Null-typed dialog steps get none.
                        ProgramTopicStepLabel topicStepLabel = new ProgramTopicStepLabel()
                        {
                            Text = topic.Label,
                            Margin = new Thickness(24, 0, 24, 16),
                            AutomationId = "StepLabel",
                        };
                        ContentContainer.Children.Add(topicStepLabel);
                    }

                    //Add topic starters
                    if (topic.ContentType == "starter")
                    {
                        // TopicDocs is walked as dynamic, so ContentId is resolved at run time.
                        // Every document whose ContentId equals the topic's DocId gets its own
                        // tile, and no match gives no tile.
                        foreach (dynamic starter in ViewModel.TopicDocs)
                        {
                            if (starter.ContentId == topic.DocId)
                            {
                                //Render starters
                                PromoStarterTile promoTitleViewFive = new PromoStarterTile(true)
                                {
                                    PromoStarter = starter,
                                    Margin = new Thickness(24, 0, 24, 30),
                                    Padding = new Thickness(0),
                                    AutomationId = "promoTitle",
                                };
                                // The tile's tap runs the command on the tile's own view model,
                                // with the starter document as its parameter.
                                promoTitleViewFive.ClickedCommand = promoTitleViewFive.ViewModel.PromoStarterTappedCommand;
                                promoTitleViewFive.ClickedParameter = promoTitleViewFive.PromoStarter;
                                ContentContainer.Children.Add(promoTitleViewFive);
                            }
                        }
                    }
                    //Topic plan group
                    else if (topic.ContentType == "topicPlanGroup" || topic.ContentType == "video" || topic.ContentType == "article")
                    {
                        // Stays empty unless TopicDocs holds a TopicPlan. If several do, the last
                        // one's DisplayName wins. The same title is shared by every step tile
                        // rendered on this page.
                        string CategoryDisplayName = "";
                        foreach (dynamic TopicPlanCompletionItem in ViewModel.TopicDocs)
                        {
                            // Matches on the simple name of the runtime type, not on a type check,
                            // so any class named TopicPlan qualifies.
                            if (TopicPlanCompletionItem.GetType().Name == "TopicPlan")
                            {
                                CategoryDisplayName = (string)TopicPlanCompletionItem.DisplayName;
                            }
                        }
                        //Render step tile
                        ProgramTopicStepTile programTopicStepTile = new ProgramTopicStepTile()
                        {
                            TopicTitle = CategoryDisplayName,
                            TopicItemData = topic,
                            Padding = new Thickness(24, 0, 24, 0)
                        };
                        programTopicStepTile.ClickedParameter = topic;
                        programTopicStepTile.AutomationId = "TopicStepTile";
                        // The parameter set above is passed to ViewTopicDetails, which picks the
                        // command by content type.
                        programTopicStepTile.ClickedCommand = new Command(ViewTopicDetails);
                        ContentContainer.Children.Add(programTopicStepTile);
                    }
                    //Dialog Step
                    else if (topic.ContentType == null)
                    {
                        // A null ContentType marks a dialog question step, and its taps go
                        // straight to the view model command.
                        ProgramTopicStepDialogView programTopicQuestionStepTile = new ProgramTopicStepDialogView()
                        {
                            TopicItemData = topic,
                            ItemTappedCommand = ViewModel.ViewDialogQuestionCommand,
                        };
                        ContentContainer.Children.Add(programTopicQuestionStepTile);
                    }

                    //Done with content, add divider
                    if (itemCount < topics.Count - 1)
                    {
                        //Render divider
                        BoxView topicStepDivider = new BoxView()
                        {
                            Margin = new Thickness(24, 32, 0, 26),
                            Style = (Style)Application.Current.Resources["GrayDividerBoxView"]
                        };
                        ContentContainer.Children.Add(topicStepDivider);
                    }
                    ++itemCount;
                }
            }

            //Move next topic container
            StackLayout MoveToNextTopicContainer = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)Application.Current.Resources["WhiteColor"]
            };

            // The next-topic button exists only while ProgressDialogId is set, so MoveToNextTopic
            // never runs without that id.
            if (ViewModel.ProgressDialogId != null)
            {
                //Move next topic container
                PrimaryButton moveNextTopicButton = new PrimaryButton()
                {
                    Text = AppResources.DIGATopicHomepageBtnMoveToNextTopic,
                    Margin = new Thickness(24, 40, 24, 0),
                    AutomationId = "MoveNextButton"
                };
                moveNextTopicButton.Clicked += MoveToNextTopic;
                MoveToNextTopicContainer.Children.Add(moveNextTopicButton);
            }

            //Move to overview
            Grid ProgramOverviewBtn = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition() {
                        // A fixed 16-unit column holds the arrow, and the auto-sized column holds
                        // the label text.
                        Width = 16
                    },
                    new ColumnDefinition() {
                        Width = GridLength.Auto
                    },
                },
                ColumnSpacing = 8,
                Margin = new Thickness(0, 24, 0, 32),
                HorizontalOptions = LayoutOptions.Center,
                AutomationId = "ProgramOverviewButton",
            };

            // The right-arrow icon is rotated 180 degrees so it points left, beside the overview
            // label.
            BDImage ImgRightArrow = new BDImage
            {
                CacheType = CacheType.All,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 8,
                Source = "icon_arrow_right.svg",
                TintColor = (Color)Application.Current.Resources["Accent12Color"],
                Rotation = 180,
                VerticalOptions = LayoutOptions.Center,
            };

            Grid.SetColumn(ImgRightArrow, 0);

            BDLabel LblProgramOverview = new BDLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AppResources.DIGATopicHomepageBtnViewOverview,
                Style = (Style)Application.Current.Resources["Font16BoldPrimary2LabelStyle"],
                TextColor = (Color)Application.Current.Resources["Accent12Color"],
            };

            Grid.SetColumn(LblProgramOverview, 1);

            ProgramOverviewBtn.Children.Add(ImgRightArrow);
            ProgramOverviewBtn.Children.Add(LblProgramOverview);

            // The gesture is attached to the whole grid, so a tap on either the arrow or the label
            // opens the program homepage.
            ProgramOverviewBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = ViewModel.GoToProgramHomepageCommand,
            });

            MoveToNextTopicContainer.Children.Add(ProgramOverviewBtn);

            // The footer is always added last, after all topic items, whether or not topics was
            // null.
            ContentContainer.Children.Add(MoveToNextTopicContainer);

            NavigationBarView.Title = ViewModel.TitleText;
            // With CurrentTopicNumber 3 and TotalProgramTopicsCount 10, the subtitle is the pill
            // text followed by "3 / 10". With a total of 0, the " / total" part is dropped and
            // only "3" follows.
            NavigationBarView.Subtitle = $"{AppResources.DiGATopicHomepageProgressPillText} {ViewModel.CurrentTopicNumber}{(ViewModel.TotalProgramTopicsCount > 0 ? $" / {ViewModel.TotalProgramTopicsCount}" : "")}";
        }

        //View topic details
        private void ViewTopicDetails(object topicItemData)
        {
            // The parameter is always the ProgramTopicItem set as ClickedParameter when the tile
            // was built.
            ProgramTopicItem programTopicItem = topicItemData as ProgramTopicItem;
            // Plan groups open topic details. Video and article items, the other types that
            // produce this tile, open article details. Both commands receive the item's DocId.
            if (programTopicItem.ContentType == "topicPlanGroup")
            {
                ViewModel.ViewTopicDetailsCommand.Execute(programTopicItem.DocId);
            }
            else
            {
                ViewModel.ViewArticleDetailsCommand.Execute(programTopicItem.DocId);
            }
        }

        //Event handler for moving to next topic
        private void MoveToNextTopic(object sender, EventArgs args)
        {
            // The dialog id is read at the moment of the tap rather than when the button was
            // built.
            ViewModel.MoveToNextTopicCommand.Execute(ViewModel.ProgressDialogId);
        }
    }
}
