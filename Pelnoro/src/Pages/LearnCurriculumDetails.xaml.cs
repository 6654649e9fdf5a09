/*
 * Shows a curriculum's topic plans as tiles in MainContainer and, when a tile is tapped, shows or
 * hides a list of that plan's articles directly beneath it. Each tile except the last gets a
 * divider, and its article container is created on first expansion. The container is filled at
 * once from loaded articles, or shows a spinner until the view model finishes fetching. View model
 * property changes, handled on the UI thread, drive the spinner, first rendering, article filling,
 * progress, lock state and auto-expansion of a default plan. Tapping an article records its tile
 * and the owning plan's tile, so later property changes update those tiles.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.Content;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LearnCurriculumDetails : BDContentPage<CurriculumDetailsViewModel>
	{
		#region Fields

		/// <summary>
		/// Set only by ArticleClickedHandler; refreshed with new progress when
		/// SelectedTopicPlanMetadata changes to a plan with the same ContentId.
		/// </summary>
		private TopicPlanSummaryTile selectedTopicPlanTile;
		/// <summary>
		/// The last tapped article tile; marked viewed when SelectedArticleMetadata arrives with
		/// the same ContentId.
		/// </summary>
		private TopicPlanArticleTile selectedArticleTile;

		/// <summary>
		/// Divider shown after each summary tile except the last; hidden while that tile's article
		/// container is visible.
		/// </summary>
		private readonly Dictionary<TopicPlanSummaryTile, BoxView> tpSummarySeparatorMap = new Dictionary<TopicPlanSummaryTile, BoxView>();
		/// <summary>
		/// One article container per summary tile, created lazily and reused on later taps; also
		/// lets a finished fetch fill every open container.
		/// </summary>
		private readonly Dictionary<TopicPlanSummaryTile, StackLayout> tpArticleLayoutMap = new Dictionary<TopicPlanSummaryTile, StackLayout>();

		#endregion

		#region Constructors

		public LearnCurriculumDetails() : base(true, Color.White, false)
		{
			InitializeComponent();
			HasBackButton = true;
		}

		#endregion

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// If the view model is already ready, tiles are built here; otherwise a later
			// TopicPlans change builds them.
			IsSpinnerShowing = !ViewModel.IsReady;
			if (ViewModel.IsReady)
			{
				RenderTopicPlans();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Everything below touches views, so it is queued onto the main thread whatever thread
			// raised the event.
			Device.BeginInvokeOnMainThread(() =>
			{
				// IMPORTANT: Need to call base.OnViewModelPropertyChanged so that actions of derived class can 
				// be executed in proper order.
		        base.OnViewModelPropertyChanged(sender, e);

		        switch (e.PropertyName)
		        {
			        case nameof(ViewModel.IsReady):
				        IsSpinnerShowing = !ViewModel.IsReady;
				        break;
			        case nameof(ViewModel.TopicPlans):
				        // Render Topic Plan tiles on the page.
				        RenderTopicPlans();
				        break;
			        case nameof(ViewModel.FetchingArticles):
				        // RenderArticles only acts on a container that still holds its spinner, so
				        // containers that were already filled are not filled twice.
				        if (!ViewModel.FetchingArticles)
				        {
					        foreach (KeyValuePair<TopicPlanSummaryTile, StackLayout> pair in tpArticleLayoutMap)
					        {
						        TopicPlanSummaryTile summaryTile = pair.Key;
						        StackLayout articleLayout = pair.Value;

						        if (summaryTile.TopicPlanMetadata.Articles != null)
							        RenderArticles(articleLayout, summaryTile.TopicPlanMetadata.Articles);
					        }
				        }
				        break;

			        case nameof(ViewModel.SelectedArticleMetadata):
				        // Update the current Article Tile
				        if (selectedArticleTile != null && selectedArticleTile.ArticleMetadata.Article.ContentId == ViewModel.SelectedArticleMetadata.Article.ContentId)
				        {
					        selectedArticleTile.Viewed = true;
				        }
				        break;
			        
			        case nameof(ViewModel.SelectedTopicPlanMetadata):
				        // Update UI for the selected / current Topic Plan Tile.
				        if (ViewModel.SelectedTopicPlanMetadata != null && selectedTopicPlanTile != null && selectedTopicPlanTile.TopicPlanMetadata.TopicPlan.ContentId ==
				            ViewModel.SelectedTopicPlanMetadata.TopicPlan.ContentId)
				        {
					        selectedTopicPlanTile.TopicPlanMetadata = ViewModel.SelectedTopicPlanMetadata;
					        // Update the UI.
					        selectedTopicPlanTile.PercentCompleted = ViewModel.SelectedTopicPlanMetadata.PercentCompleted;
					        selectedTopicPlanTile.NumberOfLessonsLeft = ViewModel.SelectedTopicPlanMetadata.NumberOfLessonsLeft;
				        }

				        break;

			        case nameof(ViewModel.UnlockedTopicPlanMetada):

				        // Only the first summary tile with the matching ContentId takes on the new
				        // lock state.
				        if (ViewModel.UnlockedTopicPlanMetada != null)
				        {
					        foreach (View view in MainContainer.Children)
					        {
						        if (view is TopicPlanSummaryTile tile && tile.TopicPlanMetadata.TopicPlan.ContentId == ViewModel.UnlockedTopicPlanMetada.TopicPlan.ContentId)
						        {
							        tile.IsLocked = ViewModel.UnlockedTopicPlanMetada.IsLocked;
							        break;
						        }
					        }
				        }
				        break;

			        case nameof(ViewModel.DefaultTopicPlanId):
				        // Expands the tile matching the default id, then scrolls to it.
				        // ToggleTileState sets the chevron and ShowHideTopicPlanArticles shows the
				        // list.
				        if (ViewModel.DefaultTopicPlanId != null)
				        {
					        foreach (View view in MainContainer.Children)
					        {
						        if (view is TopicPlanSummaryTile tile && tile.TopicPlanMetadata.TopicPlan.ContentId == ViewModel.DefaultTopicPlanId)
						        {
							        tile.ToggleTileState();
							        ShowHideTopicPlanArticles(tile, null);
							        MainScrollView.ScrollToAsync(tile, ScrollToPosition.Start, true);
							        break;
						        }
					        }
				        }
				        break;
	        }
			});
		}

		/// <summary>
		/// Wired as each summary tile's Clicked handler and also called directly with a null args.
		/// The sender must be a TopicPlanSummaryTile, and taps on locked plans are ignored. Being
		/// async void, any exception is caught and logged here.
		/// </summary>
		private async void ShowHideTopicPlanArticles(object sender, EventArgs args)
		{
			try
			{
				if (((TopicPlanSummaryTile)sender).TopicPlanMetadata.IsLocked)
					return;

				StackLayout articlesContainer;

				if (tpArticleLayoutMap.ContainsKey((TopicPlanSummaryTile)sender))
				{
					articlesContainer = tpArticleLayoutMap[(TopicPlanSummaryTile)sender];
				}
				else
				{
					// Lesson Container
					articlesContainer = new StackLayout
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = (Color)Application.Current.Resources["Gray11Color"],
						IsVisible = false
					};
					// The AutomationId is the plan's display name followed by "_List".
					articlesContainer.AutomationId = ((TopicPlanSummaryTile)sender).TopicPlanMetadata.TopicPlan.DisplayName + "_List";
					// Starts fully transparent so the first fade-in below is visible.
					articlesContainer.Opacity = 0;

					// Insert the articles container just after the topic plan tile
					int index = MainContainer.Children.IndexOf((ContentView)sender);
					// Index plus one puts the container between the tile and its divider. For
					// example, a tile at 4 with its divider at 5 gives the container 5 and moves
					// the divider to 6.
					MainContainer.Children.Insert(index + 1, articlesContainer);


					tpArticleLayoutMap.Add((TopicPlanSummaryTile)sender, articlesContainer);

					// Add Top Shadow
					articlesContainer.Children.Add(new LayoutShadow
					{
						Position = LayoutShadowPosition.Top,
						HorizontalOptions = LayoutOptions.FillAndExpand
					});

					// Get Articles
					List<ArticleMetadata> articles = ((TopicPlanSummaryTile)sender).TopicPlanMetadata.Articles;

					// Loading Indicator
					articlesContainer.Children.Add(new ActivityIndicator
					{
						IsRunning = true,
						IsEnabled = true,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand
					});

					// Get the articles
					if (articles == null || articles.Count == 0)
					{
						// Kick off service call to get articles.
						ViewModel.FetchTopicPlanArticlesCommand.Execute(((TopicPlanSummaryTile)sender).TopicPlanMetadata);
					}
					else
					{
						// Cached articles replace the spinner at once. Otherwise the spinner stays
						// until FetchingArticles turns false.
						RenderArticles(articlesContainer, articles);
					}
					// Add Bottom Shadow
					articlesContainer.Children.Add(new LayoutShadow
					{
						Position = LayoutShadowPosition.Bottom,
						HorizontalOptions = LayoutOptions.FillAndExpand
					});
				}

				// When hiding, the container fades out over 100 ms before it is made invisible.
				// When showing, it is made visible before the 300 ms fade-in, so the animation can
				// be seen.
				if (articlesContainer.IsVisible)
				{
					await articlesContainer.FadeTo(0, 100, Easing.CubicOut);
					articlesContainer.IsVisible = false;
				}
				else
				{
					articlesContainer.IsVisible = true;
					await articlesContainer.FadeTo(1, 300, Easing.CubicIn);
					
					// The scroll is not awaited; any failure is only logged through the
					// continuation.
					MainScrollView.ScrollToAsync((TopicPlanSummaryTile) sender, ScrollToPosition.Start, true)
						.ContinueWithExceptionLogging("MainScrollView failure to ScrollAsync");
					// Analytics errors are swallowed so they cannot undo or interrupt the
					// expansion.
					try
					{
						// Track event in background
						IoCRegistry.Locate<IAnalyticsService>().TrackEventInBackground(
							"Learn - Expand Topic Plan", new Dictionary<string, string>
							{
								["Topic Plan Name"] = ((TopicPlanSummaryTile)sender).TopicPlanMetadata.TopicPlan.DisplayName,
								["Topic Plan ID"] = ((TopicPlanSummaryTile)sender).TopicPlanMetadata.TopicPlan.ContentId
							});
					}
					catch {}
				}

				// The divider shows only while collapsed. The last tile has no entry in the map.
				if (tpSummarySeparatorMap.ContainsKey((TopicPlanSummaryTile)sender))
				{
					tpSummarySeparatorMap[(TopicPlanSummaryTile)sender].IsVisible = !articlesContainer.IsVisible;
				}
			}
			catch (Exception e)
			{
				// Catches every failure here, including a sender of the wrong type.
				Logging.Error("Error showing/ hiding learn content", e);
			}
		}

		private void RenderTopicPlans()
		{
			// Needs a curriculum and at least one topic plan.
			if (ViewModel.Curriculum != null && ViewModel.TopicPlans.Count > 0)
			{
				PageTitle = ViewModel.Curriculum.DisplayName;
				// The subtitle count comes from Curriculum.TopicPlans, not from
				// ViewModel.TopicPlans.
				PageSubtitle = string.Format(AppResources.NumberOfTopics, ViewModel.Curriculum.TopicPlans.Count);

				// If any summary tile already exists, it stops after updating the title. Tiles are
				// therefore built once per page, even across repeated OnAppearing calls or
				// TopicPlans changes.
				foreach (View subview in MainContainer.Children)
				{
					if (subview is TopicPlanSummaryTile)
						return;
				}
				
				TopicPlanSummaryTile defaultTopicPlanTile = null;
				int i = 0;
				foreach (TopicPlanMetadata topicPlanMetadata in ViewModel.TopicPlans)
				{
					// Create and Add the Topic Plan Tile
					var topicPlanSummaryTile = new TopicPlanSummaryTile
					{
						TopicPlanMetadata = topicPlanMetadata,
						AutomationId = "TopicPlanGroup",
						Margin = new Thickness(20)
					};
					topicPlanSummaryTile.Clicked += ShowHideTopicPlanArticles;
					MainContainer.Children.Add(topicPlanSummaryTile);

					// Dividers are counted against Curriculum.TopicPlans. With 3 plans, dividers
					// follow the tiles at i = 0 and 1 only.
					if (i < ViewModel.Curriculum.TopicPlans.Count - 1)
					{
						var boxView = new BoxView { Margin = new Thickness(20, 0, 0, 0) };
						boxView.Style = (Style)Application.Current.Resources["GrayDividerBoxView"];
						MainContainer.Children.Add(boxView);

						tpSummarySeparatorMap.Add(topicPlanSummaryTile, boxView);
					}
					
					// A default plan is only expanded automatically while the curriculum has not
					// yet been viewed.
					if (!ViewModel.IsCurriculumViewed && ViewModel.DefaultTopicPlanId != null && topicPlanMetadata.TopicPlan.ContentId == ViewModel.DefaultTopicPlanId)
					{
						defaultTopicPlanTile = topicPlanSummaryTile;
					}

					// If only 1 topic plan metadata exists for the curriculum, automatically show it.
					if (ViewModel?.TopicPlans?.Count == 1)
					{
						// With exactly one plan, its articles are opened at once and the chevron
						// is toggled.
						ShowHideTopicPlanArticles(topicPlanSummaryTile, null);
						topicPlanSummaryTile.ToggleTileState();
					}

					i++;
				}

				// The default plan is expanded only after every tile and divider has been added,
				// and is then scrolled to the top.
				if (defaultTopicPlanTile != null)
				{
					defaultTopicPlanTile.ToggleTileState(); // Toggle the state of the summary tile so that chevron is displayed in the expanded mode.
					ShowHideTopicPlanArticles(defaultTopicPlanTile, null);
					MainScrollView.ScrollToAsync(defaultTopicPlanTile, ScrollToPosition.Start, true);
				}

			}
		}

		private void RenderArticles(StackLayout container, List<ArticleMetadata> articles)
		{
			// Counts the views before the spinner, so articles land in its place. With a top
			// shadow at 0 and the spinner at 1, insertion starts at 1.
			int insertIndex = 0;
			foreach (View view in container.Children)
			{
				if (view is ActivityIndicator)
				{
					// The 1-based Index is shown on each tile and also limits the dividers. Three
					// articles give tile1, divider, tile2, divider, tile3.
					int i = 1;
					
					// Render Articles
					foreach (ArticleMetadata articleMetadata in articles)
					{
						var topicPlanArticleTile = new TopicPlanArticleTile
						{
							ArticleMetadata = articleMetadata,
							Index = i,
							Viewed = articleMetadata.IsViewed,
							Padding = new Thickness(32, 16, 24, 16)
						};
						topicPlanArticleTile.Clicked += ArticleClickedHandler;
						container.Children.Insert(insertIndex++, topicPlanArticleTile);

						if (i < articles.Count)
						{
							var boxView = new BoxView { Margin = new Thickness(20, 0, 0, 0) };
							boxView.Style = (Style)Application.Current.Resources["GrayDividerBoxView"];

							container.Children.Insert(insertIndex++, boxView);
						}

						i++;
					}

					// Remove Activity Spinner
					container.Children.Remove(view);

					// Stops after the first spinner; a container without one gets no articles.
					return;
				}

				insertIndex++;
			}
		}

		/// <summary>
		/// Opens the article through the view model, then looks through the plans whose articles
		/// are loaded for the one holding the tapped ContentId. It remembers that plan's summary
		/// tile for later progress updates.
		/// </summary>
		private void ArticleClickedHandler(object sender, EventArgs args)
		{
			if (sender is TopicPlanArticleTile tile)
			{
				ViewModel.ViewArticleDetailsCommand.Execute(tile.ArticleMetadata);
				selectedArticleTile = (TopicPlanArticleTile) sender;

				if (ViewModel.TopicPlans != null)
				{
					TopicPlanMetadata owningTopicPlan = null;
					foreach (TopicPlanMetadata tpMetadata in ViewModel.TopicPlans)
					{
						if (tpMetadata.Articles != null)
						{
							foreach (ArticleMetadata aMetadata in tpMetadata.Articles)
							{
								if (aMetadata.Article.ContentId == selectedArticleTile.ArticleMetadata.Article.ContentId)
								{
									owningTopicPlan = tpMetadata;
									break;
								}
							}

							// The search ends at the first owning plan. If no summary tile
							// matches, selectedTopicPlanTile keeps its earlier value.
							if (owningTopicPlan != null)
							{
								foreach (View view in MainContainer.Children)
								{
									if (view is TopicPlanSummaryTile tile1 && tile1.TopicPlanMetadata.TopicPlan.ContentId == owningTopicPlan.TopicPlan.ContentId)
									{
										selectedTopicPlanTile = (TopicPlanSummaryTile) view;
										return;
									}
								}

								// No Topic Plan found
								return;
							}
						}
					}
				}
			}
		}
	}
}
