using IxnoVik.Site;
using Xunit;

namespace IxnoVik.Tests;

public class ContactClaimsTests : AppTest
{
    /// <summary>
    /// Task.Run starts the async call on the thread pool, away from the phone's main-thread context
    /// on this thread, and blocks until it ends, as Dispose does for the site.
    /// </summary>
    static void Wait(Func<Task> task) => Task.Run(task).GetAwaiter().GetResult();

    /// <summary>
    /// Posts the four lookup fields the site matches a customer on and returns the raw JSON body,
    /// whose snake_case keys the asserts below match.
    /// </summary>
    string SiteContactDetails() => Task.Run(async () => await (await new HttpClient().PostAsync(Site.Urls.First() + "/uk/app/contact-details",
        new FormUrlEncodedContent(new Dictionary<string, string> { ["surname"] = "Smith", ["initial"] = "J", ["policy_number"] = "HC1000001", ["post_code"] = "SW1A 1AA" })))
        .Content.ReadAsStringAsync()).Result;

    /// <summary>Runs the command with the site started again at its address, then stops it.</summary>
    string DoWithSiteBack(string url, string command)
    {
        // A new SiteApp reloads the data file, so tokens and contact changes held by the stopped
        // site are gone. The commands used here still work because the site's Post routes find the
        // customer from form fields alone.
        var again = SiteApp.Create(new[] { "--urls", url });
        Wait(() => again.StartAsync());
        // The finally stops the site even when the command throws, so the address is free again.
        try { return Do(command); }
        finally { Wait(() => again.StopAsync()); }
    }

    [Fact]
    public void ContactDetailsLoadFromSiteBlockInvalidEmailAndSaveValidOnes()
    {
        Link();

        var screen = Do("tap Account", "tap Update your contact details");
        Assert.Contains("Email: jane.smith@example.com", screen);
        Assert.Contains("Mobile number: 07700900001", screen);

        // The site would accept this address: only the app's rule keeps it off.
        screen = Do("type Email jane!@example.com", "tap Save");
        // The site still has the old email, so the rejected address never left the app.
        Assert.Contains("Please enter a valid email address", screen);
        Assert.Contains("\"email\":\"jane.smith@example.com\"", SiteContactDetails());

        // The site accepts a blank phone number, or 0 followed by 9 to 15 digits; 01632960001 is 0
        // plus 10 digits, so it passes.
        screen = Do("type Email jane.new@example.com", "type HomeNumber 01632960001", "tap Save");
        Assert.Contains("Thank you, your contact details have been updated.", screen);
        Assert.Contains("Email: jane.new@example.com", screen);
        // Read back from the site, proving the save reached it and was not just shown.
        var site = SiteContactDetails();
        Assert.Contains("\"email\":\"jane.new@example.com\"", site);
        Assert.Contains("\"home_number\":\"01632960001\"", site);
    }

    [Fact]
    public void ContactDetailsFailuresEndBusyAndNextGoodSaveClearsTheError()
    {
        Link();
        // Taken while the site runs so it can be restarted on the same port later.
        var url = Site.Urls.First();
        Do("tap Account");
        Wait(() => Site.StopAsync());

        var screen = Do("tap Update your contact details");
        Assert.Contains("Sorry, something went wrong", screen);
        // The failed load must also end the busy state, not leave it showing.
        Assert.DoesNotContain("(busy)", screen);
        // This save also fails while the site is down, so the error stays on screen.
        Do("type Email jane.new@example.com", "tap Save");

        // With the site back, the same save succeeds and must clear the earlier error.
        screen = DoWithSiteBack(url, "tap Save");
        Assert.Contains("Thank you, your contact details have been updated.", screen);
        Assert.DoesNotContain("Sorry, something went wrong", screen);
    }

    [Fact]
    public void ClaimsOpenClaimPageForCustomerAndListClaimJobs()
    {
        Link();

        var screen = Do("tap Claims", "tap Make a claim");
        // The customer's details go in the query, with the post code's space encoded as a plus
        // sign.
        Assert.Contains("web: https://www.homecover.example/uk/ClaimsV3/make-a-claim?sc_device=IxnovikApp&policy_number=HC1000001&initial=J&surname=Smith&post_code=SW1A+1AA", screen);

        screen = Do("back", "tap Check your appointments");
        Assert.Contains("# Boiler and Central Heating Cover · HC1000001", screen);
        // Booked is today plus 30 days at 10:00, matching the date the site fills in when it loads
        // its data.
        Assert.Contains("- Job J-5001 · Engineer booked · 10 Downing Street · " + Booked, screen);
        Assert.Contains("- Job J-5002 · OPEN · 10 Downing Street · Westminster\n", screen);
    }

    [Fact]
    public void AppointmentsShowOopsWhenSiteFailsAndTryAgainRecovers()
    {
        Link();
        var url = Site.Urls.First();
        Do("tap Claims");
        Wait(() => Site.StopAsync());

        var screen = Do("tap Check your appointments");
        Assert.Contains("Sorry, we couldn't load your appointments.", screen);
        Assert.Contains("[Try again]", screen);

        // The retry must reload the appointments and drop the error once the site answers.
        screen = DoWithSiteBack(url, "tap Try again");
        Assert.DoesNotContain("Sorry", screen);
        Assert.Contains("- Job J-5001", screen);
    }

    [Fact]
    public void FinishedClaimAsksForReviewOnceIn28DaysEvenAfterRestart()
    {
        Link();
        Do("tap Claims", "tap Make a claim", "link https://www.homecover.example/uk/claims/complete");
        // Six seconds is enough for the review timer on the finished claim page to fire.
        Phone.Pump(TimeSpan.FromSeconds(6));
        Assert.Contains("[store] review prompt", Phone.Output());

        // The new phone uses the same settings file, so the record of the first prompt survives
        // the restart and the PIN is asked for.
        Start();
        EnterPin(Pin);
        Assert.Contains("(CreateClaimPage)", Do("tap Claims", "tap Make a claim", "link https://www.homecover.example/uk/claims/complete"));
        Phone.Pump(TimeSpan.FromSeconds(6));
        // A second finished claim within 28 days must not prompt again.
        Assert.DoesNotContain("[store] review prompt", Phone.Output());
    }

    [Fact]
    public void LeavingClaimPageBeforeTheReviewTimerCancelsThePrompt()
    {
        Link();
        Assert.Contains("(CreateClaimPage)", Do("tap Claims", "tap Make a claim", "link https://www.homecover.example/uk/claims/complete"));
        // Going back before the timer fires must cancel the prompt.
        Do("back");
        Phone.Pump(TimeSpan.FromSeconds(6));
        Assert.DoesNotContain("[store] review prompt", Phone.Output());
    }
}
