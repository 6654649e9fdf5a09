// The start of the app on this machine. It does Android's part and no more: it starts the servers'
// stand-in (stubs/Servers), creates MainApplication and calls OnCreate, creates MainActivity and
// calls OnCreate, so that the app's own classes register the services, load App and show its first
// page. Then it is the screen and the user: it prints the page shown (its title, then each visible
// label, button, field, switch, picker, camera view and list item (a list's header and footer too)
// with its AutomationId or x:Name and its text; the dialogs on top; the notifications posted) and
// reads commands from standard input:
//   tap ID | type ID [TEXT] | pick ID ITEM | say TEXT | scan TEXT | back | network on|off
//   | wait SECONDS | quit
// (ID: an AutomationId or x:Name, a list item as LIST[N], or the text shown). It is also the
// browser (the authority's sign-in page is answered for --user, and its redirect to the app's
// callback is opened) and the camera (scan TEXT shows the scanner a QR code of TEXT).
//   dotnet run --project examples/AndroidHost -- [--data DIR] [--flags FILE] [--content DIR]
//       [--sync DIR] [--user NAME] [--offline] [--port N (default: a free one)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using ConnectivityManager = Android.Net.ConnectivityManager;
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.Common.Mobile.Effects.Touch;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Switch = Xamarin.Forms.Switch;
using View = Xamarin.Forms.View;

namespace Pelnoro.AndroidHost
{
    static class Program
    {
        /// <summary>The servers' address.</summary>
        static string serverUrl;

        static readonly SynchronizationContext MainLoop = Android.App.Application.SynchronizationContext;
        static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        static string user;
        static Pelnoro.Droid.MainActivity activity;

        static async Task Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
                options[args[i].TrimStart('-')] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
            string Option(string name, string fallback) => Path.GetFullPath(options.GetValueOrDefault(name, fallback));
            user = options.GetValueOrDefault("user", "user@example.com");
            Context.DataDirectory = Option("data", Context.DataDirectory);
            Contentful.Core.ContentfulClient.ContentFolder = Option("content", "stubs/Servers/content");
            var sync = Option("sync", Path.Combine(Path.GetTempPath(), "pelnoro", "sync"));
            Directory.CreateDirectory(sync);
            Directory.CreateDirectory(Context.DataDirectory);
            LaunchDarkly.Sdk.Client.LdClient.FlagsFile = Path.Combine(Context.DataDirectory, "host-flags.json");
            var servers = Servers.ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:" + options.GetValueOrDefault("port", "0"),
                "--flags", LaunchDarkly.Sdk.Client.LdClient.FlagsFile, "--sync", sync, "--Logging:Console:LogToStandardErrorThreshold", "Trace" });
            await servers.StartAsync();
            // The flags file, with the servers' address where it names 127.0.0.1:5080 and the sync server's URL naming the sync folder.
            serverUrl = servers.Urls.Single();
            var flags = JsonNode.Parse(File.ReadAllText(Option("flags", "stubs/Servers/flags.json")).Replace("http://127.0.0.1:5080", serverUrl));
            flags["sync-gateway-options"]["url"] = new Uri(sync).AbsoluteUri;
            File.WriteAllText(LaunchDarkly.Sdk.Client.LdClient.FlagsFile, flags.ToJsonString());
            Context.ExternalActivityStarted += intent => _ = OpenInBrowser(intent);
            Network.WifiConnected = !options.ContainsKey("offline");

            // What Android does at the app's start: the application, then its launcher activity.
            OnMainLoop(() =>
            {
                new Pelnoro.Droid.MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer).OnCreate();
                activity = new Pelnoro.Droid.MainActivity { Intent = new Intent("android.intent.action.MAIN") };
                activity.PerformCreate(null);
            });
            // The splash page shows for a few seconds.
            Print(Settle(4));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var rest = words.Length > 1 ? words[1].Trim() : "";
                Console.WriteLine("> " + line.Trim());
                try
                {
                    switch (words[0])
                    {
                        case "tap": OnMainLoop(() => Tap(rest)); break;
                        case "type": OnMainLoop(() => Type(rest)); break;
                        case "pick": OnMainLoop(() => Pick(rest)); break;
                        case "say": Android.Speech.SpeechRecognizer.Utterances.Enqueue(rest); break;
                        case "scan": OnMainLoop(() => Scan(rest)); break;
                        case "back": OnMainLoop(Back); break;
                        case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest))); break;
                        case "network": Network.WifiConnected = rest == "on"; break;
                        case "quit": await servers.StopAsync(); return;
                        case "": continue;
                        default: throw new ArgumentException("commands: tap ID, type ID [TEXT], pick ID ITEM, say TEXT, scan TEXT, back, network on|off, wait SECONDS, quit");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is AggregateException a ? a.InnerException.Message : e.Message));
                }
                Print(Settle(1));
            }
            await servers.StopAsync();
        }

        /// <summary>The phone's network (Wi-Fi).</summary>
        static ConnectivityManager Network => (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

        static void OnMainLoop(Action action) => MainLoop.Send(_ => action(), null);

        static T OnMainLoop<T>(Func<T> func)
        {
            T result = default;
            MainLoop.Send(_ => result = func(), null);
            return result;
        }

        static void Print(List<Shown> screen)
        {
            foreach (var item in screen)
                Console.WriteLine(item.Kind == "page" ? "== " + item.Text : $"  {item.Kind,-8} {item.Id}: {item.Text}");
            Console.WriteLine();
        }

        /// <summary>Lets the app work until the screen has stayed the same for the seconds given (at most 30 s).</summary>
        static List<Shown> Settle(int seconds)
        {
            var screen = OnMainLoop(Screen);
            for (int stable = 0, waited = 0; stable < seconds * 4 && waited < 120; waited++)
            {
                Thread.Sleep(250);
                var next = OnMainLoop(Screen);
                stable = next.Select(s => s.ToString()).SequenceEqual(screen.Select(s => s.ToString())) ? stable + 1 : 0;
                screen = next;
            }
            return screen;
        }

        /// <summary>One thing on the screen, and what a tap on it does.</summary>
        sealed record Shown(string Kind, string Id, string Text, Element Element, Action Tap = null)
        {
            public override string ToString() => $"{Kind} {Id} {Text}";
        }

        /// <summary>The page on top (a popup is a modal page), its elements, the dialogs and the notifications.</summary>
        static List<Shown> Screen()
        {
            var screen = new List<Shown>();
            var app = Application.Current;
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            if (page == null)
                return screen;
            // Android lays out the pages shown at the screen's size.
            foreach (var shown in new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack).Where(p => p.Bounds.Size != Device.Info.ScaledScreenSize))
                shown.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            screen.Add(new Shown("page", page.GetType().Name, $"{page.Title} ({page.GetType().Name})", page));
            Walk(page, screen);
            foreach (var dialog in AlertDialog.Showing)
            {
                screen.Add(new Shown("alert", dialog.Title, dialog.Message, page));
                foreach (var button in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }.Select(b => dialog.GetButton((int)b)).Where(b => b != null))
                    screen.Add(new Shown("button", button.Text, button.Text, page, () => button.PerformClick()));
            }
            var notifications = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            foreach (var posted in notifications.GetActiveNotifications())
                screen.Add(new Shown("notice", "notification" + posted.Id,
                    posted.Notification.Extras.GetString(Notification.ExtraTitle) + ": " + posted.Notification.Extras.GetString(Notification.ExtraText),
                    page));
            return screen;
        }

        static void Walk(Element element, List<Shown> screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var id = element.AutomationId ?? element.StyleId ?? (element is ItemsView<Cell> || element is ItemsView ? element.GetType().Name : "-");
            switch (element)
            {
                case Label label:
                    screen.Add(new Shown("label", id, label.FormattedText?.ToString() ?? label.Text, label));
                    return;
                case Button button:
                    screen.Add(new Shown("button", id, button.IsEnabled ? button.Text : button.Text + " (disabled)", button, button.SendClicked));
                    return;
                case ImageButton imageButton:
                    screen.Add(new Shown("button", id, "(image)", imageButton, imageButton.SendClicked));
                    return;
                case Entry entry:
                    screen.Add(new Shown("entry", id, $"\"{entry.Text}\" ({entry.Placeholder})", entry));
                    return;
                case Editor editor:
                    screen.Add(new Shown("editor", id, $"\"{editor.Text}\" ({editor.Placeholder})", editor));
                    return;
                case Switch toggle:
                    screen.Add(new Shown("switch", id, toggle.IsToggled ? "on" : "off", toggle, () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case CheckBox check:
                    screen.Add(new Shown("switch", id, check.IsChecked ? "on" : "off", check, () => check.IsChecked = !check.IsChecked));
                    return;
                case Picker picker:
                    screen.Add(new Shown("picker", id, $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")} [{string.Join(" | ", picker.Items)}]", picker));
                    return;
                case DatePicker date:
                    screen.Add(new Shown("picker", id, date.Date.ToString("yyyy-MM-dd"), date));
                    return;
                case TimePicker time:
                    screen.Add(new Shown("picker", id, time.Time.ToString(@"hh\:mm"), time));
                    return;
                case WebView _:
                case HybridWebView _:
                    var web = element as WebView;
                    var hybrid = element as HybridWebView;
                    var html = (web?.Source as HtmlWebViewSource)?.Html ?? (web?.Source as UrlWebViewSource)?.Url ?? (web as PdfWebView)?.AbsoluteUri
                        ?? hybrid?.Source ?? hybrid?.Url ?? hybrid?.Uri ?? "";
                    var text = Regex.Replace(Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();
                    screen.Add(new Shown("web", id, text.Length > 300 ? text.Substring(0, 300) + "..." : text, element));
                    // The page's choices (its elements with an id): a tap is what the page's script sends for it.
                    foreach (Match choice in Regex.Matches(hybrid?.Source ?? "", "<(\\w+)[^>]*\\sid=\"([^\"]+)\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline))
                        screen.Add(new Shown("choice", choice.Groups[2].Value, Regex.Replace(choice.Groups[3].Value, "<[^>]*>", ""), element,
                            () => hybrid.InvokeAction(new JsonObject { ["eventName"] = "selectionChanged", ["data"] = new JsonObject { ["selectedItems"] = new JsonArray(choice.Groups[2].Value) } }.ToJsonString())));
                    return;
                case ListView list:
                    if (((IListViewController)list).HeaderElement is Element listHeader)
                        Walk(listHeader, screen);
                    ITemplatedItemsList<Cell> cells = list.TemplatedItems;
                    var groups = list.IsGroupingEnabled ? Enumerable.Range(0, cells.Count).Select(cells.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { cells };
                    for (var g = 0; g < groups.Count; g++)
                    {
                        if (groups[g].HeaderContent is Cell header)
                            WalkCell(header, "group", $"{id}[{g}]", null, screen);
                        for (var i = 0; i < groups[g].Count; i++)
                        {
                            var (group, index, cell) = (g, i, groups[g][i]);
                            WalkCell(cell, "item", list.IsGroupingEnabled ? $"{id}[{g}.{i}]" : $"{id}[{i}]", () => list.NotifyRowTapped(group, index, cell), screen);
                        }
                    }
                    if (((IListViewController)list).FooterElement is Element listFooter)
                        Walk(listFooter, screen);
                    return;
                case ZXingScannerView scanner:
                    screen.Add(new Shown("camera", id, scanner.IsScanning ? "scanning" : "off", scanner));
                    return;
                case ItemsView items when items.ItemsSource != null:
                    var n = 0;
                    foreach (var item in items.ItemsSource)
                    {
                        var view = ItemViews.GetValue(item, _ =>
                        {
                            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                            var content = template?.CreateContent() as View;
                            if (content != null)
                            {
                                content.Parent = items;
                                content.BindingContext = item;
                            }
                            return content;
                        });
                        screen.Add(new Shown("item", $"{id}[{n++}]", view == null ? item.ToString() : "", (Element)view ?? items,
                            () => { if (items is SelectableItemsView selectable) selectable.SelectedItem = item; }));
                        if (view != null)
                            Walk(view, screen);
                    }
                    return;
            }
            if (TapsOf(element).Count > 0)
                screen.Add(new Shown("tappable", id, "", element));
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, screen);
        }

        /// <summary>The views that the host made for the items of a CollectionView (Android's renderer makes them).</summary>
        static readonly ConditionalWeakTable<object, View> ItemViews = new ConditionalWeakTable<object, View>();

        /// <summary>A cell, and its view; a tap on the row goes to the view's own tap gestures if it has some.</summary>
        static void WalkCell(Cell cell, string kind, string id, Action tap, List<Shown> screen)
        {
            var viewTaps = cell is ViewCell row ? TapsOf(row.View) : new List<Action>();
            if (viewTaps.Count > 0)
                tap = () => viewTaps.ForEach(t => t());
            screen.Add(new Shown(kind, id, cell is TextCell text ? $"{text.Text} {text.Detail}".Trim() : "", cell, tap));
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, screen);
        }

        /// <summary>What takes a tap on the element: its tap gestures and touch effects.</summary>
        static List<Action> TapsOf(Element element) =>
            !(element is View view) ? new List<Action>()
            : view.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (Action)(() => g.SendTapped(view)))
                .Concat(view.Effects.OfType<TouchEffect>().Select(t => (Action)(() =>
                {
                    t.OnTouchAction(view, new TouchActionEventArgs(0, TouchActionType.Pressed, Point.Zero, true));
                    t.OnTouchAction(view, new TouchActionEventArgs(0, TouchActionType.Released, Point.Zero, false));
                })))
                .ToList();

        /// <summary>The element shown with this id (or, failing that, this text).</summary>
        static Shown Find(string id)
        {
            var screen = Screen();
            return screen.LastOrDefault(s => s.Id == id && s.Kind != "page")
                ?? screen.LastOrDefault(s => s.Kind != "page" && s.Text?.Trim() == id)
                ?? throw new ArgumentException($"nothing shown is named {id}");
        }

        /// <summary>A tap: the element's own action, else the tap gestures or touch effects of it or of the nearest parent that has some, or the row of a list it is in.</summary>
        static void Tap(string id)
        {
            var shown = Find(id);
            if (shown.Tap != null)
            {
                shown.Tap();
                return;
            }
            var screen = Screen();
            for (var element = shown.Element; element != null; element = element.Parent)
            {
                var taps = TapsOf(element);
                // A list's row takes a tap on what it shows.
                if (taps.Count == 0 && screen.FirstOrDefault(s => s.Element == element && s.Tap != null) is Shown row)
                    taps.Add(row.Tap);
                taps.ForEach(tap => tap());
                if (taps.Count > 0)
                    return;
            }
            throw new ArgumentException($"{id} does not take a tap");
        }

        static void Type(string idAndText)
        {
            var (shown, text) = FindWithValue(idAndText);
            if (shown.Element is InputView input)
            {
                // The user goes into the field, types and leaves it.
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                input.Text = text;
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            else
                throw new ArgumentException($"{shown.Id} does not take text");
        }

        static void Pick(string idAndItem)
        {
            var (shown, item) = FindWithValue(idAndItem);
            // The picker's dialog opens (focus), the user chooses and it closes.
            shown.Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            switch (shown.Element)
            {
                case Picker picker:
                    picker.SelectedIndex = picker.Items.IndexOf(item) is var i && i >= 0 ? i : int.Parse(item);
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(item);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(item);
                    break;
                default:
                    throw new ArgumentException($"{shown.Id} is no picker");
            }
            shown.Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>"ID VALUE": the element named by the longest leading words that name one, and the rest (or "ID" alone and no value).</summary>
        static (Shown, string) FindWithValue(string line)
        {
            var words = line.Split(' ');
            // The longest leading words that leave a value first, then the whole line with none.
            foreach (var n in Enumerable.Range(1, words.Length - 1).Reverse().Append(words.Length))
            {
                var id = string.Join(' ', words.Take(n));
                if (Screen().Any(s => s.Id == id || s.Text?.Trim() == id))
                    return (Find(id), string.Join(' ', words.Skip(n)));
            }
            throw new ArgumentException($"nothing shown is named in \"{line}\"");
        }

        /// <summary>Android's back key: the dialog on top takes it, else the activity.</summary>
        static void Back()
        {
            if (AlertDialog.Showing.LastOrDefault() is AlertDialog dialog)
                dialog.OnBackPressed();
            else
                activity.OnBackPressed();
        }

        /// <summary>The camera: the scanner view shown sees a frame holding a QR code of the text.</summary>
        static void Scan(string text)
        {
            var scanner = Screen().Select(s => s.Element).OfType<ZXingScannerView>().LastOrDefault()
                ?? throw new ArgumentException("no camera view is shown");
            var code = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 400, Height = 400 } }.Write(text);
            using var frame = new SKBitmap(new SKImageInfo(code.Width, code.Height, SKColorType.Bgra8888));
            Marshal.Copy(code.Pixels, 0, frame.GetPixels(), code.Pixels.Length);
            scanner.AnalyzeFrame(frame);
        }

        /// <summary>
        /// The apps that the app's intents open: the browser signs the user in at the authority and
        /// opens its redirect to the app's callback; other intents are only shown.
        /// </summary>
        static async Task OpenInBrowser(Intent intent)
        {
            var url = intent.DataString;
            Console.WriteLine($"(another app opens {intent.Action} {url})");
            if (url == null || !url.StartsWith(serverUrl))
                return;
            var response = await Browser.GetAsync(url.Contains("/authorize?") ? url + "&login_hint=" + Uri.EscapeDataString(user) : url);
            var redirect = response.Headers.Location?.OriginalString;
            if (redirect != null && !redirect.StartsWith("http"))
                Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(redirect)));
        }
    }
}
