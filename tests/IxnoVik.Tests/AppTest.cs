using IxnoVik.Host;
using IxnoVik.Site;
using Microsoft.AspNetCore.Builder;
using Xunit;

// Forms' state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxnoVik.Tests;

/// <summary>
/// Each test gets its own site stand-in on a free loopback port, a fresh settings file and the app
/// started on the host stand-in, as the phone starts it.
/// </summary>
public abstract class AppTest : IDisposable
{
    protected const string Pin = "2580";
    /// <summary>Jane Smith's booked appointment: the site books it 30 days after it starts, at 10:00.</summary>
    protected static readonly string Booked = DateTime.Today.AddDays(30).ToString("dddd d MMMM") + ", 10:00";
    protected readonly WebApplication Site;
    protected readonly string Settings = Path.Combine(Path.GetTempPath(), $"ixnovik-{Guid.NewGuid():N}.json");
    protected Phone Phone;

    protected AppTest()
    {
        Environment.SetEnvironmentVariable("IXNOVIK_SETTINGS", Settings);
        Environment.SetEnvironmentVariable("IXNOVIK_OFFLINE", null);
        Site = SiteApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
        Site.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("IXNOVIK_SITE", Site.Urls.First() + "/");
        Start();
    }

    /// <summary>Starts (or restarts) the app on a new phone with the same settings.</summary>
    protected string Start()
    {
        Phone = new Phone();
        Phone.Start();
        return Phone.Output() + Phone.Screen();
    }

    /// <summary>Runs the commands in turn and returns what the last one printed and showed.</summary>
    protected string Do(params string[] commands)
    {
        var screen = "";
        foreach (var command in commands)
        {
            screen = Phone.Do(command);
        }

        return screen;
    }

    /// <summary>Taps the four digits and waits for the pad's check, which runs 195 ms after the last one.</summary>
    protected string EnterPin(string pin)
    {
        var shown = Do(pin.Select(c => "tap " + c).ToArray());
        Phone.Pump(TimeSpan.FromSeconds(1));
        return shown[..shown.IndexOf("== ", StringComparison.Ordinal)] + Phone.Output() + Phone.Screen();
    }

    /// <summary>Links Jane Smith's account from the Account tab and creates the PIN.</summary>
    protected string Link()
    {
        Do("tap Account", "type Surname Smith", "type Initial J", "type PolicyNumber HC1000001", "type Postcode SW1A 1AA", "tap Next");
        EnterPin(Pin);
        EnterPin(Pin);
        var screen = Do("tap Not now", "tap Get started");
        // The link modal closes through a continuation on the thread pool.
        Phone.Pump(TimeSpan.FromSeconds(1));
        return screen;
    }

    public void Dispose()
    {
        // Requests still running finish against this test's site, not the next one's.
        Phone.Pump();
        // The phone's main-thread context is on this thread; the site stops outside it.
        Task.Run(() => Site.StopAsync()).GetAwaiter().GetResult();
        File.Delete(Settings);
    }
}
