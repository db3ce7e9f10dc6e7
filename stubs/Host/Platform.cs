// Stand-in for the phone (the Android head and the device): a headless Xamarin.Forms platform.
// One main-thread queue runs BeginInvokeOnMainThread, posted continuations and timers; the modal
// stack is kept here for the whole app, as the Android platform keeps it.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxnoVik.Host
{
    /// <summary>The main thread's queue, and its SynchronizationContext: work runs only in Run.</summary>
    public class MainQueue : SynchronizationContext
    {
        readonly Queue<Action> _actions = new Queue<Action>();
        readonly List<(DateTime Due, TimeSpan Every, Func<bool> Tick)> _timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public int ThreadId { get; set; } = Environment.CurrentManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            lock (_actions) _actions.Enqueue(action);
            _signal.Set();
        }

        public void AddTimer(TimeSpan every, Func<bool> tick)
        {
            lock (_actions) _timers.Add((DateTime.UtcNow + every, every, tick));
            _signal.Set();
        }

        /// <summary>The next queued action or due timer, or null.</summary>
        public Action Next()
        {
            lock (_actions)
            {
                if (_actions.Count > 0) return _actions.Dequeue();
                int i = _timers.FindIndex(t => t.Due <= DateTime.UtcNow);
                if (i < 0) return null;
                var timer = _timers[i];
                _timers.RemoveAt(i);
                return () => { if (timer.Tick()) AddTimer(timer.Every, timer.Tick); };
            }
        }

        public void Wait(int ms) => _signal.WaitOne(ms);
    }

    /// <summary>Device.PlatformServices: Android, on the main queue.</summary>
    public class PlatformServices : IPlatformServices
    {
        public MainQueue Queue { get; set; }
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != Queue.ThreadId;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Queue.Enqueue(action);
        public Ticker CreateTicker() => new InstantTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult(Stream.Null);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Queue.AddTimer(interval, callback);
        public void QuitApplication() => Console.WriteLine("[phone] app quit");
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>Animations run to their end at once, 16 ms a frame.</summary>
    class InstantTicker : Ticker
    {
        bool _on;

        protected override void EnableTimer()
        {
            _on = true;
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

    /// <summary>The platform's navigation: one modal stack for the whole app.</summary>
    public class PhoneNavigation : INavigation
    {
        readonly List<Page> _modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => _modals;
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        public Task PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            var modal = _modals[^1];
            _modals.RemoveAt(_modals.Count - 1);
            return Task.FromResult(modal);
        }

        static Exception Global() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw Global();
        public Task<Page> PopAsync() => throw Global();
        public Task<Page> PopAsync(bool animated) => throw Global();
        public Task PopToRootAsync() => throw Global();
        public Task PopToRootAsync(bool animated) => throw Global();
        public Task PushAsync(Page page) => throw Global();
        public Task PushAsync(Page page, bool animated) => throw Global();
        public void RemovePage(Page page) => throw Global();
    }
}
