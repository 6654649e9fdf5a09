/*
 * Shows an article's HTML in a full-page popup web view, with a bookmark button over it. The view
 * model's IsReady flag shows a spinner until content is ready. Content renders either when the
 * appearing animation ends or when IsReady later turns true, and both paths call RenderContent.
 * RenderContent prepares the HTML, sets the bookmark icon and sends the viewed command,
 * remembering the rendered ContentId so repeat signals for the same article don't reload the web
 * view. Bookmark clicks update the icon at once, then run the view model's toggle command.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.Common.Mobile.Core.Services.Net;

using Pelnoro.Components.Buttons;
using Pelnoro.Utils;
using Pelnoro.Components;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.ViewModel;

namespace Pelnoro.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LearnArticleDetails : BDFullPagePopup<ArticleDetailsViewModel>
	{
		readonly HybridWebView WebView;
		readonly BDImageButton BookmarkButton;
		readonly BDLabel VideoTitle;
		/// <summary>
		/// Null until an article renders, so the first RenderContent call always proceeds; the
		/// not-found page leaves it unchanged.
		/// </summary>
		string lastRenderedContentId = null;

		public LearnArticleDetails() : base(isCloseable: true, addSafeAreaPadding: true, isCircleCloseImage: true)
		{
			InitializeComponent();

			CloseAlignment = LayoutAlignment.Start;
			HasSystemPadding = Device.RuntimePlatform == Device.Android;

			// Starts transparent; RenderContent fades it in after setting its source.
			WebView = new HybridWebView
			{
				Opacity = 0,
				VideoAutoPlay = true
			};

			// SizeProportional with bounds (0, 0, 1, 1) makes the web view fill the whole
			// container from its top-left corner.
			AbsoluteLayout.SetLayoutFlags(WebView, AbsoluteLayoutFlags.SizeProportional);
			AbsoluteLayout.SetLayoutBounds(WebView, new Rectangle(0, 0, 1, 1));

			MainContainer.Children.Add(WebView);

			// Hidden until an article renders successfully.
			BookmarkButton = new BDImageButton
			{
				WidthRequest = 24,
				HeightRequest = 24,
				Padding = new Thickness(0, 0, 20, 24),
				IsVisible = false,
				AutomationId = "BookmarkBtn"
			};

			BookmarkButton.Clicked += ToggleSaveArticleHandler;

			// XProportional means an x of 1 pins the 44-wide button to the right edge, while y
			// stays an absolute 32.
			AbsoluteLayout.SetLayoutFlags(BookmarkButton, AbsoluteLayoutFlags.XProportional);
			AbsoluteLayout.SetLayoutBounds(BookmarkButton, new Rectangle(1, 32, 44, 48));

			// Created but not added here; RenderContent adds it only for video articles.
			VideoTitle = new BDLabel
			{
				TextColor = (Color)Application.Current.Resources["Primary2Color"],
				Margin = new Thickness(25, 320, 25, 0),
				FontAttributes = FontAttributes.Bold,
				AutomationId = "VideoTitle",
				FontSize = (double)Application.Current.Resources["Header3StyleFontSize"],
				LineBreakMode = LineBreakMode.WordWrap
			};

			MainContainer.Children.Add(BookmarkButton);

		}

		/// <summary>
		/// Covers a view model that is already ready when the animation ends; otherwise the IsReady
		/// change handler renders later.
		/// </summary>
		protected override void OnAppearingAnimationEnd()
		{
			base.OnAppearingAnimationEnd();

			if (!ViewModel.IsReady)
			{
				ShowSpinner();
			}
			else
			{
				HideSpinner();
				RenderContent();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Detaches the click handler attached in the constructor.
			BookmarkButton.Clicked -= ToggleSaveArticleHandler;
		}

		protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnViewModelPropertyChanged(sender, e);

			// Runs on the main thread whichever thread raised the change, since it touches the
			// spinner, button and web view.
			Device.BeginInvokeOnMainThread(() =>
			{
				if (e.PropertyName == "IsReady")
				{
					if (ViewModel.IsReady)
					{
						HideSpinner();
						RenderContent();
					}
					else
				   	{
						ShowSpinner();
					}
				}
				else if (e.PropertyName == "IsArticleSaved")
				{
					BookmarkButton.Source = ViewModel.IsArticleSaved ? "icon_bookmark_selected_circle.svg" : "icon_bookmark_unselected_circle.svg";
				}
			});
		}

		/// <summary>
		/// Flips the icon from the current saved state before the command runs, so the click shows
		/// at once; for example, saved true shows the unselected icon, then the command toggles.
		/// </summary>
		void ToggleSaveArticleHandler(object sender, EventArgs args)
		{
			if (ViewModel.IsArticleSaved)
			{
				BookmarkButton.Source = "icon_bookmark_unselected_circle.svg";
			}
			else
			{
				BookmarkButton.Source = "icon_bookmark_selected_circle.svg";
			}

			ViewModel.ToggleArticleSaveCommand.Execute(null);
		}

		private void RenderContent()
		{
			// Skips when this ContentId was already rendered, so IsReady turning true again for
			// the same article leaves the web view untouched.
			if (lastRenderedContentId != null && ViewModel.Article != null && ViewModel.Article.ContentId == lastRenderedContentId)
			{
				return;
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				string doc;

				if (ViewModel.Article != null && !string.IsNullOrEmpty(ViewModel.Article.HtmlDoc))
				{
					doc = ViewModel.Article.HtmlDoc;
					// Swaps these font family names in the article HTML for SourceSansPro.
					doc = doc.Replace("AlbertWeb", "SourceSansPro");
					doc = doc.Replace("Roboto", "SourceSansPro");

					var conn = IoCRegistry.Locate<IConnectivity>(true);

					// Offline only: injects a script before the first "</body>" that, on
					// DOMContentLoaded, points the first element of class "image" at a local
					// placeholder; without "</body>" the HTML is left unchanged.
					if (!conn.IsConnected)
					{
						int insertIndex = doc.IndexOf("</body>", StringComparison.InvariantCulture);

						if (insertIndex > -1)
						{
							string script =
								"<script>" +
								"  function handleOffline() { " +
								"    var images = document.getElementsByClassName('image'); " +
								"    if (images && images.length > 0) { " +
								"      images[0].src = 'placeholder_large.png';" +
								"   } " +
								"  } document.addEventListener('DOMContentLoaded', handleOffline);" +
								"</script>";
							doc = doc.Insert(insertIndex, script);
						}
					}

					if (ViewModel.IsArticleSaved)
					{
						BookmarkButton.Source = "icon_bookmark_selected_circle.svg";
					}
					else
					{
						BookmarkButton.Source = "icon_bookmark_unselected_circle.svg";
					}
					BookmarkButton.IsVisible = true;
					ViewModel.SendArticleViewedCommand.Execute(null);

					// Recorded only after a successful article render, so the not-found page can
					// be replaced later.
					lastRenderedContentId = ViewModel.Article.ContentId;
				}
				else
				{
					// A null article or empty HTML shows the localized not-found message and hides
					// the bookmark.
					doc = $"<div style=\"padding: 120px 44px; background-color: #fff; font-family:SourceSansPro; font-style: italic; font-size: 16pt;\">{AppResources.ArticleNotFoundMessage}</div>";
					doc = HtmlUtils.WrapInHtml(doc,"14");
					BookmarkButton.IsVisible = false;
                }

				// The null-conditional skips this when there is no article.
				if (ViewModel.Article?.ContentType == "video")
				{
					VideoTitle.Text = ViewModel.Article.Title;
					MainContainer.Children.Add(VideoTitle);
				}

				WebView.Source = doc;
				// Fades in to full opacity over 300 ms.
				WebView.FadeTo(1, 300, Easing.CubicIn).ContinueWith((task) =>
				{
					return;
				});
			});
		}
	}
}
