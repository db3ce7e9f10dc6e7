// Stand-in for the phone (the Android head and the device): the platform services that the app
// resolves through DependencyService and that the Android head would hand in.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using IxnoVik.App.Helpers;
using Xamarin.Forms;

namespace IxnoVik.Host
{
    /// <summary>One HttpClient on the site named by IXNOVIK_SITE; counts requests in flight.</summary>
    public class HttpService : IHttpService
    {
        public static int InFlight;

        public HttpClient Client { get; } = new HttpClient(new Counter(new HttpClientHandler()))
        {
            BaseAddress = new Uri((Environment.GetEnvironmentVariable("IXNOVIK_SITE") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/")
        };

        class Counter : DelegatingHandler
        {
            public Counter(HttpMessageHandler inner) : base(inner) { }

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
            Console.WriteLine($"[analytics] {name} {{{string.Join(",", (parameters ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}"))}}}");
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
}
