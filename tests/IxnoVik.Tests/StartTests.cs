/*
 * Checks the first screen after start, linking an account from Home, and the tutorial slides
 * opened from Settings.
 */
using Xunit;

namespace IxnoVik.Tests;

public class StartTests : AppTest
{
    [Fact]
    public void StartShowsHomeWithGreetingBannersAndTabs()
    {
        var screen = Phone.Screen();

        Assert.Contains("(HomePage)", screen);
        Assert.Contains("tabs: *Home* | Account | Claims | Hints & Tips | Settings", screen);
        // The greeting depends on the time of day, so any of the three is accepted.
        Assert.Matches("Good (morning|afternoon|evening)", screen);
        Assert.Contains("Get a quote", screen);
        Assert.Contains("[Get started]", screen);
    }

    [Fact]
    public void LinkingAccountCreatesPinAndLogsIn()
    {
        Link();

        var screen = Do("tap Home");
        Assert.Contains("Policy number: HC1000001", screen);
        Assert.Contains("[Log out]", screen);
        // Booked is text the test base expects Home to show once linked.
        Assert.Contains(Booked, screen);
    }

    [Fact]
    public void TutorialSwipesThroughItsSlidesAndDoneLeavesIt()
    {
        Assert.Contains("(slide 1 of 4)", Do("tap Settings", "tap App tutorial"));
        // Three swipes reach the last slide, and a further swipe stays there.
        Assert.Contains("(slide 4 of 4)", Do("swipe", "swipe", "swipe"));
        Assert.Contains("(slide 4 of 4)", Do("swipe"));

        // Done leaves the tutorial for the page that opened it.
        Assert.Contains("(SettingsPage)", Do("tap Done"));
    }
}
