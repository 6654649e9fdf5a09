/*
 * Fills a touchable tile for one program topic item. When the bound item changes, the
 * property-changed callback picks a section by content type (video, topic plan group, or starter
 * and article). It fills that section's image, title and background from the item, the item cast
 * as a content wrapper, and an optional title override. Set the override before the item, because
 * only an item change redraws the tile.
 */
using LANBEREX.Docstore.Content;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProgramTopicStepTile : TouchableView
	{
		/// <summary>
		/// Every new value, null included, runs UpdateTopicView with the old and new items.
		/// </summary>
		public static BindableProperty TopicItemProperty = BindableProperty.Create(
			"ProgramTopicItem",
			typeof(ProgramTopicItem),
			typeof(ProgramTopicStepTile),
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: (bindable, oldV, newV) => ((ProgramTopicStepTile)bindable).UpdateTopicView((ProgramTopicItem)oldV, (ProgramTopicItem)newV));

		/// <summary>
		/// A plain field, not bindable, so changing it redraws nothing; only the topic-plan-group
		/// and starter cases read it.
		/// </summary>
		protected string _topicTitle;
		public ProgramTopicStepTile()
		{
			InitializeComponent();

			// Must follow InitializeComponent, which creates MainContainer; it makes the whole
			// container the touch target.
			TouchableLayout = MainContainer;
		}

		public ProgramTopicItem TopicItemData
		{
			get => (ProgramTopicItem)GetValue(TopicItemProperty);
			set => SetValue(TopicItemProperty, value);
		}

		public string TopicTitle
		{
			get => _topicTitle;
			set => _topicTitle = value;
		}

		void UpdateTopicView(ProgramTopicItem oldProgramTopic, ProgramTopicItem newProgramTopic)
		{
			ContentWrapper contentWrapper = (ContentWrapper)newProgramTopic;

			// A cleared item leaves the tile as it is, because ContentType is read from it directly.
			if (newProgramTopic == null)
			{
				return;
			}

			// Each case only turns its own section on, so sections shown for an earlier item stay
			// visible, and an unknown type changes nothing.
			switch (newProgramTopic.ContentType)
			{
				case "video":
					VideoProgramType.IsVisible = true;
					VideoProgramTypeTitle.Text = newProgramTopic.Label;

					if (!string.IsNullOrEmpty(VideoProgramTypeTitle.Text))
					{
						VideoProgramTypeTitle.IsVisible = true;
					}

					// The wrapper image comes first; without it, the article's hero image and
					// title are used, and that title replaces the item Label.
					if (contentWrapper != null && contentWrapper.Image != null)
					{
						VideoProgramTypeImage.Source =
							contentWrapper.Image.AssetFile.FullyQualifiedUrl;
					}
					else if (newProgramTopic.ArticleDocObj != null)
					{
						VideoProgramTypeImage.Source = newProgramTopic.ArticleDocObj.HeroImageUrl;
						VideoProgramTypeTitle.Text = newProgramTopic.ArticleDocObj.Title;

						if (!string.IsNullOrEmpty(VideoProgramTypeTitle.Text))
						{
							VideoProgramTypeTitle.IsVisible = true;
						}
					}
					break;
				case "topicPlanGroup":
					TopicProgramTypeFrame.IsVisible = true;
					if (contentWrapper != null)
					{
						if (contentWrapper.Image != null)
						{
							TopicProgramTypeImage.Source =
								contentWrapper.Image.AssetFile.FullyQualifiedUrl;
							// Makes the cached image view load the newly set source.
							TopicProgramTypeImage.ReloadImage();
						}

						if (contentWrapper.Color != null)
						{
							TopicProgramTypeFrame.BackgroundColor =
								Color.FromHex(contentWrapper.Color);
						}

						if (contentWrapper.Label != null)
						{
							// Any TopicTitle that is neither null nor empty takes the place of the
							// wrapper Label.
							TopicProgramTypeTitle.Text = !string.IsNullOrEmpty(_topicTitle) ? _topicTitle : contentWrapper.Label;
						}
					}
					break;
				case "starter":
				case "article":
					StarterType.IsVisible = true;
					StarterTypeCurriculumTitleLabel.Text = newProgramTopic.Label;
					// A default accent background from the app resources, replaced below when the
					// wrapper has a color.
					StarterTypeFrame.BackgroundColor = (Color)Application.Current.Resources["Accent12Color"];
					if (contentWrapper != null)
					{
						if (contentWrapper.Image != null)
						{
							StarterTypeCurriculumImage.Source = contentWrapper.Image.AssetFile.FullyQualifiedUrl;
						}

						if (contentWrapper.Color != null)
						{
							StarterTypeFrame.BackgroundColor = Color.FromHex(contentWrapper.Color);
						}

						if (contentWrapper.Label != null)
						{
							// A nonempty TopicTitle keeps the item Label set above; otherwise the
							// wrapper Label replaces it, so TopicTitle itself never appears here.
							StarterTypeCurriculumTitleLabel.Text = !string.IsNullOrEmpty(_topicTitle) ? StarterTypeCurriculumTitleLabel.Text : contentWrapper.Label;
						}
					}
					break;
			}
		}
	}
}
