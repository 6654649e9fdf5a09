/*
 * A Xamarin.Forms tile that shows one article summary: its title, cover image, either an author
 * name or an author logo, and an optional reading time. Each bindable property has a change
 * callback that copies the new value onto a named child from the XAML, mostly MainContainer.
 * Setting Command attaches a single TouchEffect to that container. The effect dims the tile while
 * it is pressed and runs the command with the current Article when it is released. A connectivity
 * handler retries the cover image once the device is back online, then unsubscribes itself.
 */
using System;
using System.Windows.Input;

using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Content
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSummaryTile : ContentView
    {
        #region Content Tile Items
        public LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail Article
        {
            get => (LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail)GetValue(ArticleProperty);
            set => SetValue(ArticleProperty, value);
        }
        public static BindableProperty ArticleProperty = BindableProperty.Create
                         ("Article",
                          typeof(LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail),
                          typeof(ArticleSummaryTile),
                          default(LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail), BindingMode.OneWay, propertyChanged: (bindable, oldV, newV) =>
                          { ((ArticleSummaryTile)bindable).UpdateArticle((LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail)oldV, (LANBEREX.IDM.Mobile.Model.Content.ContentThumbnail)newV); });
        /// <summary>
        /// A null new article leaves whatever the tile already shows unchanged. Both author views
        /// are hidden first so that nothing from a previous article stays on screen. The author
        /// name wins over the logo: an article with both Author and AuthorLogoUrl set shows only
        /// the text line.
        /// </summary>
        private void UpdateArticle(ContentThumbnail oldArticle, ContentThumbnail newArticle)
        {
            if (newArticle != null)
            {
                ArticleTitleLabel.Text = newArticle.Title;
                ArticleImage.Source = (ImageSource)newArticle.ImageUrl;
                AuthorText.IsVisible = false;
                AuthorImage.IsVisible = false;
                if (!string.IsNullOrEmpty(newArticle.Author))
                {
                    AuthorText.IsVisible = true;
                    AuthorText.Text = string.Format(AppResources.ArticleByAuthorName, newArticle.Author);
                }
                else if (!string.IsNullOrEmpty(newArticle.AuthorLogoUrl))
                {
                    AuthorImage.IsVisible = true;
                    AuthorImage.Source = (ImageSource)newArticle.AuthorLogoUrl;
                }

                // Reading time is hidden unless it is positive. A value of 0 or less keeps the
                // label hidden, while 5 is formatted into the localized minutes string.
                ReadingText.IsVisible = false;
                if (newArticle.ReadingTime > 0)
                {
                    ReadingText.IsVisible = true;
                    ReadingText.Text = string.Format(AppResources.ArticleReadingTimeInMinute, newArticle.ReadingTime);
                }
                // The automation id is derived from the title, so a title of "News" gives
                // "News_Group". A null title gives just "_Group".
                MainContainer.AutomationId = newArticle.Title + "_Group";
            }
        }

        public bool IsUnderLineVisible
        {
            get => (bool)GetValue(IsUnderLineVisibleProperty);
            set => SetValue(IsUnderLineVisibleProperty, value);
        }
        public static BindableProperty IsUnderLineVisibleProperty = BindableProperty.Create
                         ("IsUnderLineVisible", typeof(bool), typeof(ArticleSummaryTile),
                          null, BindingMode.OneWay, propertyChanged: (bindable, oldV, newV) =>
                          { ((ArticleSummaryTile)bindable).UpdateUnderlineVisibility((bool)oldV, (bool)newV); });
        /// <summary>
        /// The underline is the Border child, so this flag only toggles its visibility.
        /// </summary>
        private void UpdateUnderlineVisibility(bool oldV, bool newV)
        {
            Border.IsVisible = newV;
        }

        public static BindableProperty CommandProperty
            = BindableProperty.Create(
                nameof(Command),
                typeof(ICommand),
                typeof(ArticleSummaryTile), default(ICommand), BindingMode.TwoWay,
                propertyChanged: (bindable, oldV, newV) =>
                {
                    ((ArticleSummaryTile)bindable).UpdateCommand((ICommand)oldV, (ICommand)newV);
                });

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The touch effect is created and attached only on the first command change and is then
        /// reused. Later changes, including a change to null, leave it attached, and the null check
        /// in TouchActionHandler then skips execution.
        /// </summary>
        protected virtual void UpdateCommand(ICommand oldValue, ICommand newValue)
        {
            if (newValue != oldValue)
            {
                this.Command = newValue;

                if (effect == null)
                {
                    effect = new TouchEffect();
                    effect.TouchAction += TouchActionHandler;
                    MainContainer.Effects.Add(effect);
                }
            }
        }

        public static readonly BindableProperty CommandParameterProperty
            = BindableProperty.Create(
                nameof(CommandParameter),
                typeof(object),
                typeof(ArticleSummaryTile), default(object), BindingMode.OneWay);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Padding and Margin set through these properties go to MainContainer rather than to the
        /// tile itself.
        /// </summary>
        public static BindableProperty PaddingProperty = BindableProperty.Create
                       ("Padding", typeof(Thickness), typeof(ArticleSummaryTile),
                        null, BindingMode.OneWay,
                        propertyChanged: (bindable, oldV, newV) =>
                          { ((ArticleSummaryTile)bindable).UpdatePadding((Thickness)oldV, (Thickness)newV); });
        private void UpdatePadding(Thickness oldPadding, Thickness newPadding)
        {
            MainContainer.Padding = newPadding;
        }

        public static BindableProperty MarginProperty = BindableProperty.Create
                        ("Margin", typeof(Thickness), typeof(ArticleSummaryTile),
                         null, BindingMode.OneWay,
                         propertyChanged: (bindable, oldV, newV) =>
                           { ((ArticleSummaryTile)bindable).UpdateMargin((Thickness)oldV, (Thickness)newV); });
        private void UpdateMargin(Thickness oldMargin, Thickness newMargin)
        {
            MainContainer.Margin = newMargin;
        }

        public event EventHandler ItemTapped;

        #endregion
        /// <summary>
        /// Stays null until a command is first bound. The finalizer checks it before detaching.
        /// </summary>
        private TouchEffect effect;

        #region Constructors
        public ArticleSummaryTile()
        {
            InitializeComponent();
            // An empty subscriber means ItemTapped is never null, so it can be raised without a
            // null check.
            ItemTapped += (e, a) => { };
        }
        #endregion

        /// <summary>
        /// Events that report a lost connection are ignored. On reconnect the cover image is
        /// reloaded, and the handler detaches itself so the reload happens at most once per
        /// subscription.
        /// </summary>
        private void handleConnectivityChange(object sender, ConnectivityChangedEventArgs eArgs)
        {
            if (eArgs.IsConnected)
            {
                //retry download cover image.
                ArticleImage.ReloadImage();
                IoCRegistry.Locate<IConnectivity>(isOptional: true).ConnectivityChanged -= handleConnectivityChange;
            }
        }

        /// <summary>
        /// Pressed halves the opacity as feedback. Released restores full opacity and executes
        /// Command with Article as its parameter. Any other touch type only restores opacity, so a
        /// touch that ends without a release never fires the command.
        /// </summary>
        protected virtual void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    Opacity = 0.5f;
                    break;

                case TouchActionType.Released:
                    Opacity = 1;
                    if (Command != null)
                    {
                        this.Command.Execute(Article);
                    }

                    break;

                default:
                    Opacity = 1f;
                    break;
            }
        }

        /// <summary>
        /// Detaches the touch handler from the effect when the tile is finalized, if an effect was
        /// ever created.
        /// </summary>
        ~ArticleSummaryTile()
        {
            if (effect != null)
            {
                effect.TouchAction -= TouchActionHandler;
            }
        }
    }
}
