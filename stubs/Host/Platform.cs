// Stand-in for the phone (the Android head and the device): a headless Xamarin.Forms platform and
// the platform services that the Android head hands in. One main-thread queue runs
// BeginInvokeOnMainThread, posted continuations and timers; one modal stack serves the whole app,
// as on Android.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using IxnoVik.App.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxnoVik.Host;

/// <summary>The main thread's queue and SynchronizationContext: its work runs in Phone.Pump.</summary>
public class MainQueue : SynchronizationContext
{
    public BlockingCollection<Action> Actions { get; } = new BlockingCollection<Action>();
    public int ThreadId { get; set; }
    public override void Post(SendOrPostCallback d, object state) => Actions.Add(() => d(state));
    public override SynchronizationContext CreateCopy() => this;
}

/// <summary>Device.PlatformServices: Android, on the main queue; timers run there when due.</summary>
public class PlatformServices : IPlatformServices
{
    public MainQueue Queue { get; set; }
    public bool IsInvokeRequired => Environment.CurrentManagedThreadId != Queue.ThreadId;
    public string RuntimePlatform => Device.Android;
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    public void BeginInvokeOnMainThread(Action action) => Queue.Actions.Add(action);
    public Ticker CreateTicker() => new InstantTicker();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    public string GetMD5Hash(string input) => GetHash(input);
    /// <summary>
    /// Every named size is 14, whereas Android gives each NamedSize its own font size.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type type, bool old) => 14;
    public Color GetNamedColor(string name) => Color.Default;
    /// <summary>
    /// Returns an empty stream without downloading anything.
    /// </summary>
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken token) => Task.FromResult(Stream.Null);
    /// <summary>
    /// Throws, where Android provides isolated storage.
    /// </summary>
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    /// <summary>
    /// Opening a URI and quitting only print a line; no browser opens and the app does not stop.
    /// </summary>
    public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");
    public void QuitApplication() => Console.WriteLine("[phone] app quit");
    /// <summary>
    /// Every view measures 100 by 20, whatever its content or constraints.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double width, double height) => new SizeRequest(new Size(100, 20));

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        var queue = Queue;
        Task.Delay(interval).ContinueWith(t => queue.Actions.Add(() => { if (callback()) StartTimer(interval, callback); }));
    }
}

/// <summary>Animations run to their end at once, 16 ms a frame.</summary>
class InstantTicker : Ticker
{
    bool _on;

    protected override void EnableTimer()
    {
        _on = true;
        // On enabling, animations run through up to 1000 frames of 16 ms each at once, instead of
        // in real time.
        for (int i = 0; _on && i < 1000; i++) SendSignals(16);
    }

    protected override void DisableTimer() => _on = false;
}

class PhoneInfo : DeviceInfo
{
    public override Size PixelScreenSize => new Size(1080, 1920);
    public override Size ScaledScreenSize => new Size(360, 640);
    public override double ScalingFactor => 3;
}

class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>The platform's navigation: one modal stack for the whole app; pushes need a NavigationPage.</summary>
public class PhoneNavigation : INavigation
{
    readonly List<Page> _modals = new List<Page>();
    static Exception Global => new InvalidOperationException("On Android, PushAsync needs a NavigationPage.");
    public IReadOnlyList<Page> ModalStack => _modals;
    public IReadOnlyList<Page> NavigationStack => new Page[0];
    public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
    public Task<Page> PopModalAsync() => PopModalAsync(true);
    public void InsertPageBefore(Page page, Page before) => throw Global;
    public Task<Page> PopAsync() => throw Global;
    public Task<Page> PopAsync(bool animated) => throw Global;
    public Task PopToRootAsync() => throw Global;
    public Task PopToRootAsync(bool animated) => throw Global;
    public Task PushAsync(Page page) => throw Global;
    public Task PushAsync(Page page, bool animated) => throw Global;
    public void RemovePage(Page page) => throw Global;

    /// <summary>
    /// The animated flag is ignored and no Appearing is raised here; Phone.Settle sends those
    /// later.
    /// </summary>
    public Task PushModalAsync(Page modal, bool animated)
    {
        _modals.Add(modal);
        return Task.CompletedTask;
    }

    public Task<Page> PopModalAsync(bool animated)
    {
        var modal = _modals[^1];
        _modals.RemoveAt(_modals.Count - 1);
        return Task.FromResult(modal);
    }
}

/// <summary>One HttpClient on the site named by IXNOVIK_SITE; counts requests in flight.</summary>
public class HttpService : IHttpService
{
    public static int InFlight;

    public HttpClient Client { get; } = new HttpClient(new Counter { InnerHandler = new HttpClientHandler() })
    {
        BaseAddress = new Uri((Environment.GetEnvironmentVariable("IXNOVIK_SITE") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/")
    };

    class Counter : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Interlocked.Increment(ref InFlight);
            try { return await base.SendAsync(request, token); }
            finally { Interlocked.Decrement(ref InFlight); }
        }
    }
}

public class AppInformationService : IAppInformationService
{
    public string Version => typeof(AppInformationService).Assembly.GetName().Version.ToString(3);
}

public class PlatformWebAddressService : IPlatformWebAddressService
{
    public string FaqsWithoutHostname => "/uk/help/faqs";
    public string Survey => "https://www.homecover.example/uk/survey";
}

public class Encryption : IEncryption
{
    public string GetHash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
}

public class Analytics : IAnalytics
{
    public void SetUserId(string userID) => Console.WriteLine($"[analytics] user id {userID}");

    public void LogEvent(string name, IDictionary<string, string> parameters = null) =>
        Console.WriteLine($"[analytics] {name} {{{string.Join(",", parameters?.Select(p => $"{p.Key}={p.Value}") ?? new string[0])}}}");
}

public class PlatformReviews : IPlatformReviews
{
    public void RequestReview() => Console.WriteLine("[store] review prompt");
    public void HideCurrentReviewPopup() => Console.WriteLine("[store] review prompt hidden");
}

/// <summary>The fingerprint sensor: a scan waits for the user's "finger ok" or "finger bad".</summary>
public class BiometricAuthenticateService : IBiometricAuthenticateService
{
    public static Command<bool> Waiting;

    public BioMetricType GetAuthenticationType() => BioMetricType.TouchId;
    public void AuthenticateUserIDWithTouchID(Command<bool> result) => Waiting = result;
    public bool IsBiometricEnabled() => Environment.GetEnvironmentVariable("IXNOVIK_BIOMETRIC") != "0";
}
