// Stand-in for Xamarin.Forms.Platform.Android's start: Forms.Init runs Forms (the served
// Xamarin.Forms package) on a headless platform: main-thread calls and timers on the main loop,
// Android's named font sizes, RuntimePlatform Android; FormsAppCompatActivity.LoadApplication keeps
// the Application, starts it and shows its pages (Appearing/Disappearing as pages are shown,
// pushed, popped and presented modally; each element shown is platform-enabled, so Forms lays it
// out, a label or button at the size of its text; scroll views scroll when asked; a page's alert is an
// AlertDialog); Device.OpenUri starts a VIEW intent, as on Android. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        HeadlessPlatform _platform;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Keeps the application, starts it and shows its main page.</summary>
        protected void LoadApplication(Application application)
        {
            Xamarin.Forms.Application.Current = application;
            application.SendStart();
            _platform = new HeadlessPlatform(application);
            CheckForAppLink(Intent);
        }

        /// <summary>The back key goes to the page shown on top (a modal page, else the main page); if it does not take it, to the activity.</summary>
        public override void OnBackPressed()
        {
            if (_platform?.SendBackButtonPressed() ?? false)
                return;
            base.OnBackPressed();
        }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's text sizes, in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
        }

        /// <summary>Only image renderers cache here, and nothing is rendered.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the headless platform");

        /// <summary>As on Android: a VIEW intent of the URI in a new task (an app link reaches the app's activity).</summary>
        public void OpenUriAction(Uri uri) =>
            Forms.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri)).SetFlags(ActivityFlags.NewTask));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    Looper.MainLooper.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            Looper.MainLooper.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// No native views: a label or button measures by its text (half its font size a character,
        /// lines of 1.2 times its font size, wrapped at the width offered); any other view as empty.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var (text, fontSize) = view switch
            {
                Label label => (label.FormattedText?.ToString() ?? label.Text, label.FontSize),
                Button button => (button.Text, button.FontSize),
                _ => (null, 0d)
            };
            if (string.IsNullOrEmpty(text))
                return new SizeRequest(Size.Zero);
            var width = text.Length * fontSize / 2;
            var lines = widthConstraint > 0 && width > widthConstraint ? Math.Ceiling(width / widthConstraint) : 1;
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.2));
        }
    }

    /// <summary>Animation frames every 16 ms on the main loop.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A 1080x1920 phone at 420 dpi.</summary>
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    sealed class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Plays the platform's part in showing pages: the main page, the modal stack and the pages of
    /// each NavigationPage appear and disappear as they are shown and covered.
    /// </summary>
    sealed class HeadlessPlatform : INavigation
    {
        readonly Application _application;
        readonly List<Page> _modalStack = new List<Page>();
        Page _mainPage;

        public HeadlessPlatform(Application application)
        {
            _application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMainPage();
            };
            application.DescendantAdded += OnDescendantAdded;
            // A page's alert is shown as Android's dialog, its buttons answering it.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                var dialog = new global::Android.App.AlertDialog.Builder(Forms.Context).SetTitle(alert.Title).SetMessage(alert.Message);
                if (alert.Accept != null)
                    dialog.SetPositiveButton(alert.Accept, (s, e) => alert.SetResult(true));
                // Cancelled (back), it answers as its cancel button.
                dialog.SetNegativeButton(alert.Cancel, (s, e) => alert.SetResult(false)).Show().CancelEvent += (s, e) => alert.SetResult(false);
            });
            ShowMainPage();
        }

        Page Top => _modalStack.Count > 0 ? _modalStack[_modalStack.Count - 1] : _mainPage;

        public bool SendBackButtonPressed() => Top?.SendBackButtonPressed() ?? false;

        void ShowMainPage()
        {
            _mainPage?.SendDisappearing();
            _mainPage = _application.MainPage;
            if (_mainPage == null)
                return;
            Track(_mainPage);
            if (_modalStack.Count == 0)
                _mainPage.SendAppearing();
        }

        /// <summary>Each element shown gets its (headless) renderer, so Forms lays it out.</summary>
        void Track(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is IScrollViewController scrollView)
            {
                scrollView.ScrollToRequested -= OnScrollToRequested;
                scrollView.ScrollToRequested += OnScrollToRequested;
            }
            if (element is NavigationPage navigationPage)
            {
                navigationPage.Pushed -= OnPushed;
                navigationPage.Pushed += OnPushed;
                navigationPage.Popped -= OnPopped;
                navigationPage.Popped += OnPopped;
                navigationPage.PoppedToRoot -= OnPopped;
                navigationPage.PoppedToRoot += OnPopped;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Track(child);
        }

        void OnDescendantAdded(object sender, ElementEventArgs e) => Track(e.Element);

        /// <summary>A scroll view scrolls at once where it is asked to.</summary>
        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scrollView = (IScrollViewController)sender;
            var position = e.Mode == ScrollToMode.Position
                ? new Point(e.ScrollX, e.ScrollY)
                : scrollView.GetScrollPositionForElement((VisualElement)e.Element, e.Position);
            scrollView.SetScrolledPosition(position.X, position.Y);
            scrollView.SendScrollFinished();
        }

        static void OnPushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1)
                stack[stack.Count - 2].SendDisappearing();
            e.Page.SendAppearing();
        }

        /// <summary>The page that was shown disappears: after a pop to root, the top one of those taken off.</summary>
        static void OnPopped(object sender, NavigationEventArgs e)
        {
            (e is PoppedToRootEventArgs toRoot ? toRoot.PoppedPages.LastOrDefault() : e.Page)?.SendDisappearing();
            ((NavigationPage)sender).CurrentPage?.SendAppearing();
        }

        public IReadOnlyList<Page> ModalStack => _modalStack;

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            if (!IsPopup(page))
                Top?.SendDisappearing();
            _modalStack.Add(page);
            page.DescendantAdded -= OnDescendantAdded;
            page.DescendantAdded += OnDescendantAdded;
            Track(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = _modalStack[_modalStack.Count - 1];
            _modalStack.RemoveAt(_modalStack.Count - 1);
            page.SendDisappearing();
            if (!IsPopup(page))
                Top?.SendAppearing();
            return Task.FromResult(page);
        }

        /// <summary>
        /// A popup (Rg.Plugins.Popup's PopupPage) shows above the page or popup under it without
        /// covering it, as Rg's Android platform shows popups: the one under it neither disappears
        /// nor appears again.
        /// </summary>
        static bool IsPopup(Page page)
        {
            for (var type = page.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "Rg.Plugins.Popup.Pages.PopupPage")
                    return true;
            }
            return false;
        }

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();
        public Task<Page> PopAsync() => throw NotGlobal();
        public Task<Page> PopAsync(bool animated) => throw NotGlobal();
        public Task PopToRootAsync() => throw NotGlobal();
        public Task PopToRootAsync(bool animated) => throw NotGlobal();
        public Task PushAsync(Page page) => throw NotGlobal();
        public Task PushAsync(Page page, bool animated) => throw NotGlobal();
        public void RemovePage(Page page) => throw NotGlobal();

        static Exception NotGlobal() =>
            new InvalidOperationException("This navigation is not supported globally on Android, please use a NavigationPage.");
    }
}
