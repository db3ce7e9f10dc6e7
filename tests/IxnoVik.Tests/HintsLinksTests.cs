/*
 * Checks the Hints & Tips categories, their articles and an article's rendered HTML, as well as
 * whether Contact us offers chat during today's opening hours. It also checks that a call is
 * placed only after confirmation, and that app links open modals or switch tabs. AppLink sends a
 * link to the app as a "Uri" message on MessagingCenter, with Application.Current as the sender.
 * It then pumps the phone so the queued work runs, and returns the output and the screen.
 */
using System.Text.Json;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace IxnoVik.Tests;

public class HintsLinksTests : AppTest
{
    string AppLink(string link)
    {
        MessagingCenter.Send(Application.Current, "Uri", link);
        Phone.Pump();
        return Phone.Output() + Phone.Screen();
    }

    [Fact]
    public void HintsShowCategoriesArticlesAndArticleInTemplateWithFooter()
    {
        var screen = Do("tap Hints & Tips");
        Assert.Contains("- Plumbing help\n- Heating help\n", screen);

        screen = Do("tap Heating help");
        Assert.Contains("- Top up your boiler pressure · Low pressure is a common reason for a boiler to stop.", screen);

        screen = Do("tap Top up your boiler pressure");
        Assert.Contains("== Top up your boiler pressure (MarkdownPage) ==", screen);
        // The article page's binding context holds an HtmlWebViewSource. The regex, with (?s) so
        // that dot spans lines, checks for a full HTML document: the article heading first, and
        // after the last paragraph a footer linking app:contact-us.
        var source = (HtmlWebViewSource)((MarkdownViewModel)Phone.ShownPage.BindingContext).Source;
        Assert.Matches(@"(?s)^<!DOCTYPE html>.*<body>\s*<h1>Top up your boiler pressure</h1>.*</p>\s*<footer>.*app:contact-us.*</footer>\s*</body>", source.Html);
    }

    [Fact]
    public void ContactUsOffersChatWithinTodaysHoursAndCallsAfterAsking()
    {
        // Walks up from the test binary to the folder holding IxnoVik.sln, so the test reads the
        // same opening hours file the app uses.
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "IxnoVik.sln"))) root = Path.GetDirectoryName(root);
        // Today's entry is keyed by the lowercase day name, such as "monday", and holds open and
        // close as hours.
        var today = JsonDocument.Parse(File.ReadAllText(Path.Combine(root, "IxnoVik.App/src/Resources/OpeningHours.json")))
            .RootElement.GetProperty(DateTime.Now.DayOfWeek.ToString().ToLowerInvariant());
        var hour = DateTime.Now.TimeOfDay.TotalHours;
        // At 17:30 the hour is 17.5; the close hour is exclusive, so a close of 17.5 counts as
        // shut.
        var open = hour >= today.GetProperty("open").GetDouble() && hour < today.GetProperty("close").GetDouble();

        var screen = Do("tap Contact us");
        Assert.Contains("(ContactUsPage)", screen);
        Assert.Equal(open, screen.Contains("[Chat to us]"));

        screen = Do("tap Call us");
        Assert.Contains("!! alert: Call IxnoVik", screen);
        // The call needs confirming, so nothing is dialled until the alert is answered.
        Assert.DoesNotContain("[dialer]", screen);
        Assert.Contains("[dialer] calling 01632960000", Do("yes"));
    }

    [Fact]
    public void AppLinksOpenFaqAndContactUsModalsAndSwitchTabs()
    {
        Link();

        var screen = Do("tap Hints & Tips", "tap Frequently asked questions");
        Assert.Contains("== FAQs (WebViewPage) ==", screen);
        Assert.Contains("web: https://www.homecover.example/uk/help/faqs", screen);

        screen = Do("tap ic_close_white_24dp", "tap Contact us");
        Assert.Contains("(ContactUsPage)", screen);

        Do("tap ic_close_white_24dp");
        // "create-claim" switches to the Claims tab.
        Assert.Contains("tabs: Home | Account | *Claims* |", AppLink("create-claim"));
        // A leading and trailing slash still select the Home tab.
        Assert.Contains("tabs: *Home* |", AppLink("/home/"));
        screen = AppLink("settings");
        Assert.DoesNotContain("[crash]", screen);
        // An unknown link shows a message instead of crashing the app.
        Assert.Contains("Unknown app link: settings", screen);
    }
}
