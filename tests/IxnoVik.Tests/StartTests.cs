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
        Assert.Contains("Monday 15 March, 10:00", screen);
    }
}
