// Stand-in for the phone (the Android head and the device): starts the app as the Android head
// does, shows its pages as a text screen and plays the user's taps, typing and answers.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using CarouselView.FormsPlugin.Abstractions;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxnoVik.Host;

/// <summary>One thing on the screen: what it shows, the text a tap matches, and what it is.</summary>
public record Item(string Show, string Text, object Target);

/// <summary>
/// The phone: Start the app, then Do text-screen commands; each returns what the app printed
/// (dialer, analytics, crashes) and the screen.
/// </summary>
public class Phone
{
    static PlatformServices _platform;
    static Phone _current;
    static readonly StringWriter Log = new StringWriter();
    readonly MainQueue _queue = new MainQueue();
    readonly PhoneNavigation _navigation = new PhoneNavigation();
    readonly List<AlertArguments> _alerts = new List<AlertArguments>();
    readonly Dictionary<View, WebViewSource> _loaded = new Dictionary<View, WebViewSource>();
    readonly Dictionary<object, View> _slides = new Dictionary<object, View>();
    List<Page> _shown = new List<Page>();

    public IxnoVik.App.App App { get; private set; }
    public IReadOnlyList<Page> ModalStack => _navigation.ModalStack;
    public Page ShownPage => Chain()[^1];

    public void Start()
    {
        _current = this;
        Enter();
        if (_platform == null)
        {
            Console.SetOut(TextWriter.Synchronized(Log));
            Device.PlatformServices = _platform = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            MessagingCenter.Subscribe<Page, AlertArguments>(_platform, Page.AlertSignalName, (page, args) => _current._alerts.Add(args));
        }

        _platform.Queue = _queue;
        BiometricAuthenticateService.Waiting = null;
        DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        DependencyService.Register<IHttpService, HttpService>();
        DependencyService.Register<IAppInformationService, AppInformationService>();
        DependencyService.Register<IPlatformWebAddressService, PlatformWebAddressService>();
        DependencyService.Register<IEncryption, Encryption>();
        DependencyService.Register<IAnalytics, Analytics>();
        DependencyService.Register<IPlatformReviews, PlatformReviews>();
        DependencyService.Register<IBiometricAuthenticateService, BiometricAuthenticateService>();
        App = new IxnoVik.App.App();
        App.NavigationProxy.Inner = _navigation;
        App.SendStart();
        Pump();
    }

    /// <summary>
    /// Runs one command (or several split by " ; ", back to back as a quick finger would), lets the
    /// app settle, and returns its output and the screen.
    /// </summary>
    public string Do(string command)
    {
        Enter();
        foreach (var one in command.Split(" ; ")) Guard(() => Command(one.Trim()));
        Pump();
        return Output() + Screen();
    }

    /// <summary>What the app printed since the last call.</summary>
    public string Output()
    {
        lock (Log) try { return Log.ToString(); } finally { Log.GetStringBuilder().Clear(); }
    }

    /// <summary>Runs the main thread's queue until nothing has happened for idle (300 ms).</summary>
    public void Pump(TimeSpan? idle = null)
    {
        Enter();
        var quiet = idle ?? TimeSpan.FromMilliseconds(300);
        var last = DateTime.UtcNow;
        // Gives up once work has kept arriving for the quiet time plus 20 seconds, and prints a
        // notice; a device's main loop has no such limit.
        for (var end = last + quiet + TimeSpan.FromSeconds(20); DateTime.UtcNow < end; )
        {
            if (_queue.Actions.TryTake(out var action, 10) || Settle())
            {
                Guard(action);
                last = DateTime.UtcNow;
            }
            else if (HttpService.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0 && DateTime.UtcNow - last >= quiet) return;
        }

        Console.WriteLine("[phone] still busy after 20 s");
    }

    public string Screen()
    {
        var chain = Chain();
        var s = new StringBuilder($"== {chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t))} ({chain[^1].GetType().Name}) ==\n".Replace("==  (", "== ("));
        if (ModalStack.Count == 0 && App.MainPage is TabbedPage tabs)
            s.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{c.Title}*" : c.Title)));
        Items().Where(i => i.Show != null).ToList().ForEach(i => s.AppendLine(i.Show));
        if (_alerts.LastOrDefault() is AlertArguments a)
            s.AppendLine($"!! alert: {a.Title}\n!! {a.Message}\n!! " + (a.Accept == null ? $"yes/no = {a.Cancel}" : $"yes = {a.Accept}, no = {a.Cancel}"));
        if (BiometricAuthenticateService.Waiting != null) s.AppendLine("!! fingerprint: waiting (finger ok | finger bad)");
        return s.ToString();
    }

    void Enter()
    {
        _queue.ThreadId = Environment.CurrentManagedThreadId;
        SynchronizationContext.SetSynchronizationContext(_queue);
    }

    static void Guard(Action action)
    {
        try { action?.Invoke(); }
        catch (Exception e) { Console.WriteLine($"[crash] {e}"); }
    }

    static bool IsWeb(object view) => view is WebView || view is WebViewEx;

    static WebViewSource Source(View web) => (WebViewSource)web.GetValue(web is WebView ? WebView.SourceProperty : WebViewEx.SourceProperty);

    List<Page> Chain()
    {
        var chain = new List<Page>();
        for (var page = ModalStack.LastOrDefault() ?? App.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage) chain.Add(page);
        return chain;
    }

    // Pages that came or went get Appearing/Disappearing; web views load a new source.
    bool Settle()
    {
        var chain = Chain();
        var changed = !chain.SequenceEqual(_shown);
        if (changed)
        {
            Enumerable.Reverse(_shown).Where(p => !chain.Contains(p)).ToList().ForEach(p => Guard(p.SendDisappearing));
            _shown = chain;
            chain.ForEach(p => p.IsPlatformEnabled = true);
            // Every shown page is laid out at the whole 360 by 640 scaled screen.
            chain.ForEach(p => p.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize)));
            chain.ForEach(p => Guard(p.SendAppearing));
        }

        foreach (var web in Items().Select(i => i.Target).Where(IsWeb).Cast<View>().Distinct().ToList())
        {
            var source = Source(web);
            if (source == null || _loaded.TryGetValue(web, out var old) && old == source) continue;
            _loaded[web] = source;
            changed = true;
            Guard(() => Open(web, (source as UrlWebViewSource)?.Url ?? (source as HtmlWebViewSource)?.BaseUrl, source is UrlWebViewSource, false));
        }

        return changed;
    }

    // The web view loads url: the app is asked first (when ask); a link also becomes its source.
    void Open(View web, string url, bool ask, bool link)
    {
        var source = new UrlWebViewSource { Url = url };
        if (web is WebViewEx ex)
        {
            if (ask && ex.OnLoadingUrl(new UrlEventArgs(url))) return;
            if (link) ex.SetValueFromRenderer(WebViewEx.SourceProperty, _loaded[ex] = source);
            // No page is fetched: the load is reported as starting and finishing at once.
            ex.SetValueFromRenderer(WebViewEx.IsLoadingProperty, true);
            ex.SetValueFromRenderer(WebViewEx.IsLoadingProperty, false);
            return;
        }

        // No content is fetched here; unless the app cancels, the navigation is always reported as
        // a success.
        var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
        if (ask) ((IWebViewController)web).SendNavigating(navigating);
        if (navigating.Cancel) return;
        if (link) web.SetValueFromRenderer(WebView.SourceProperty, _loaded[web] = source);
        ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
    }

    // Everything on the screen in tree order; tab titles only for taps.
    List<Item> Items()
    {
        var items = new List<Item>();
        var chain = Chain();
        if (ModalStack.Count == 0 && App.MainPage is TabbedPage tabs) items.AddRange(tabs.Children.Select(c => new Item(null, c.Title, c)));
        foreach (var tool in NavigationPage.GetHasNavigationBar(chain[^1]) ? chain.SelectMany(p => p.ToolbarItems) : new ToolbarItem[0])
        {
            var name = string.IsNullOrEmpty(tool.Text) ? (tool.IconImageSource as FileImageSource)?.File : tool.Text;
            items.Add(new Item($"[toolbar: {name}]", name, tool));
        }

        if (chain[^1] is ContentPage page && page.Content != null) Walk(page.Content, items);
        return items;
    }

    void Walk(Element element, List<Item> o)
    {
        // An invisible element and all its children are neither shown nor tappable. Views that
        // match no case below, such as images, are left out as well.
        if (element is VisualElement visual && !visual.IsVisible) return;
        switch (element)
        {
            case Label label:
                var spans = label.FormattedText?.Spans.ToList() ?? new List<Span>();
                var text = label.FormattedText != null ? string.Concat(spans.Select(s => s.Text)) : label.Text;
                if (!string.IsNullOrEmpty(text)) o.Add(new Item(text, text, label));
                o.AddRange(spans.Select(s => new Item(null, s.Text, s)));
                break;
            case Button button:
                o.Add(new Item($"[{button.Text}]", button.Text, button));
                break;
            case Entry entry:
                // A password entry shows one star per character, as a device would, and is found
                // by its placeholder with spaces removed.
                o.Add(new Item($"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", null, entry));
                break;
            case Switch toggle:
                o.Add(new Item(toggle.IsToggled ? "[on]" : "[off]", null, toggle));
                break;
            case ActivityIndicator busy when busy.IsRunning:
                o.Add(new Item("(busy)", null, busy));
                break;
            case ListView list:
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (int g = 0; g < cells.Count; g++)
                {
                    var group = list.IsGroupingEnabled ? cells.GetGroup(g) : null;
                    AddRow(group?.HeaderContent ?? cells[g], group == null, o);
                    for (int i = 0; i < (group?.Count ?? 0); i++) AddRow(group[i], true, o);
                }

                break;
            case CarouselViewControl carousel:
                var slides = carousel.ItemsSource?.Cast<object>().ToList();
                if (slides == null || slides.Count == 0) break;
                var item = slides[Math.Clamp(carousel.Position, 0, slides.Count - 1)];
                if (!_slides.TryGetValue(item, out var slide))
                {
                    _slides[item] = slide = (View)carousel.ItemTemplate.CreateContent();
                    slide.BindingContext = item;
                    slide.Parent = carousel;
                }

                o.Add(new Item($"(slide {slides.IndexOf(item) + 1} of {slides.Count})", null, carousel));
                Walk(slide, o);
                break;
            case View web when IsWeb(web):
                var source = Source(web);
                if (source is UrlWebViewSource url) o.Add(new Item($"web: {url.Url}", null, web));
                if (!(source is HtmlWebViewSource page)) break;
                // HTML is shown only as text. Script and style blocks and all tags are removed,
                // line-ending tags become line breaks, and each href is listed separately.
                var html = Regex.Replace(page.Html ?? "", @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                html = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<(br|/p|/h\d|/li|/div|/tr|/title)\b[^>]*>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
                o.AddRange(html.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0).Select(l => new Item(l, null, web)));
                o.AddRange(Regex.Matches(page.Html ?? "", "href=\"([^\"]*)\"").Select(m => new Item($"link: {WebUtility.HtmlDecode(m.Groups[1].Value)}", null, web)));
                break;
            case Layout layout:
                foreach (var child in layout.Children) Walk(child, o);
                break;
        }
    }

    // A row (or a group header: not tappable) shows its cell on one line; its contents stay tappable.
    void AddRow(Cell row, bool tappable, List<Item> o)
    {
        var cell = new List<Item>();
        if (row is ViewCell view) Walk(view.View, cell);
        if (row is TextCell text) cell.Add(new Item(text.Text, text.Text, null));
        o.Add(new Item((tappable ? "- " : "# ") + string.Join(" · ", cell.Select(i => i.Show).Where(s => s != null)),
            string.Join(" ", cell.Select(i => i.Text).Where(t => t != null)), tappable ? row : null));
        o.AddRange(cell.Select(i => i with { Show = null }));
    }

    void Command(string line)
    {
        var verb = line.Split(' ')[0];
        var rest = line.Substring(verb.Length).Trim();
        var field = rest.Split(' ')[0];
        var targets = Items().Select(i => i.Target).ToList();
        var entry = targets.OfType<Entry>().FirstOrDefault(e => string.Equals(e.Placeholder?.Replace(" ", ""), field, StringComparison.OrdinalIgnoreCase));
        var web = (View)targets.FirstOrDefault(IsWeb);
        if (_alerts.Count > 0 && (verb is "type" or "enter" or "link" or "tap")) verb = "alert";
        switch (verb)
        {
            case "yes":
            case "no":
            case "back" when _alerts.Count > 0:
                Answer(verb == "yes");
                break;
            case "tap":
                Tap(rest);
                break;
            case "type" when entry != null:
                // The whole text arrives in one change between gaining and losing focus, not
                // keystroke by keystroke as on a device.
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                entry.SetValueFromRenderer(Entry.TextProperty, rest.Substring(field.Length).Trim());
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                break;
            case "enter" when entry != null:
                entry.SendCompleted();
                break;
            case "link" when web != null:
                var baseUrl = (Source(web) as HtmlWebViewSource)?.BaseUrl ?? (Source(web) as UrlWebViewSource)?.Url;
                Open(web, Regex.IsMatch(rest, "^[a-zA-Z][a-zA-Z0-9+.-]*:") ? rest : new Uri(new Uri(baseUrl), rest).ToString(), true, true);
                break;
            case "back":
                // When the app does not handle back, only a line is printed and the app keeps
                // running here.
                if (!(ModalStack.LastOrDefault() ?? App.MainPage).SendBackButtonPressed()) Console.WriteLine("[phone] back not handled: the app goes to the background");
                break;
            // A swipe only moves forward one slide and does nothing on the last one; there is no
            // swipe back.
            case "swipe" when targets.OfType<CarouselViewControl>().FirstOrDefault() is CarouselViewControl carousel && carousel.Position < carousel.ItemsSource.Cast<object>().Count() - 1:
                carousel.SetValueFromRenderer(CarouselViewControl.PositionProperty, carousel.Position + 1);
                break;
            case "finger" when BiometricAuthenticateService.Waiting is Command<bool> scan:
                BiometricAuthenticateService.Waiting = null;
                scan.Execute(rest == "ok");
                break;
            default:
                Console.WriteLine(verb == "alert" ? "(an alert is open: answer yes or no)" : $"(cannot do this here: {line})");
                break;
        }
    }

    void Answer(bool yes)
    {
        var top = _alerts.LastOrDefault();
        if (top == null) Console.WriteLine("(no alert)");
        else _alerts.Remove(top);
        top?.SetResult(yes);
    }

    // Exact text first, then contains; tabs, buttons, labels, rows, toolbar items in that order.
    void Tap(string text)
    {
        var items = Items();
        foreach (var exact in new[] { true, false })
        {
            // Taps are matched by text, not by screen position. An exact match is tried before a
            // case-insensitive substring match.
            if (items.Where(i => i.Text != null && (exact ? i.Text == text : i.Text.Contains(text, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(i => i.Target switch { Page _ => 0, Button _ => 1, Cell _ => 3, ToolbarItem _ => 4, _ => 2 }).Any(i => Fire(i.Target))) return;
        }

        Console.WriteLine($"(nothing to tap: {text})");
    }

    bool Fire(object target)
    {
        switch (target)
        {
            case Page tab:
                ((TabbedPage)App.MainPage).CurrentPage = tab;
                return true;
            case Button button:
                button.SendClicked();
                return true;
            case ToolbarItem tool:
                ((IMenuItemController)tool).Activate();
                return true;
            case Cell row:
                var list = (ListView)row.Parent;
                var at = ((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGroupAndIndexOfItem(row.BindingContext);
                if (!Tapped((row as ViewCell)?.View)) list.NotifyRowTapped(at.Item1, at.Item2, row);
                return true;
            case Element element:
                for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
                    if (Tapped(e)) return true;
                // Tapping something with no tap recognizer flips the first Switch in the same
                // layout, like tapping a settings row.
                if (!(element.Parent is Layout layout && layout.Children.OfType<Switch>().FirstOrDefault() is Switch toggle)) return false;
                toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                return true;
        }

        return false;
    }

    // Fires every tap recognizer of the element (a span's with its label as sender), if it has any.
    static bool Tapped(Element element)
    {
        var taps = (element as IGestureRecognizers)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        taps?.ForEach(t => t.SendTapped(element as View ?? (View)element.Parent?.Parent));
        return taps?.Count > 0;
    }
}
