/*
 * Checks rules below the screen flow: phone and email validation, saving contact details, article
 * link routing, chat hours, entry behaviours, named timers, and offline loading. Several tests
 * build view models directly and pump the phone so their background work ends inside the test.
 */
using IxnoVik.App.Behaviors;
using IxnoVik.App.Helpers;
using IxnoVik.App.Models;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xunit;
using Timer = IxnoVik.App.Helpers.Timer;

namespace IxnoVik.Tests;

public class RulesTests : AppTest
{
    /// <summary>
    /// Stub chat service that returns the same Today hours for any day. It is registered as the
    /// app-wide singleton.
    /// </summary>
    class Hours : IChatServices
    {
        public OpeningHours Today;
        public OpeningHours GetOpeningHoursByDay(DayOfWeek day) => Today;
    }

    [Fact]
    public void PhoneNumbersNeedLeadingZeroAndTenToSixteenDigitsAndSmsChoiceNeedsMobile()
    {
        var vm = new ContactDetailsViewModel();
        Phone.Pump(); // its load (refused: not linked) must not outlive the test
        // Empty is allowed. Ten to sixteen digits starting with 0 pass, while nine or seventeen
        // digits, a leading 1, a "+" prefix or a space fail.
        var cases = new[] { ("", true), ("0163296000", true), ("0163296000012345", true), ("016329600", false),
            ("01632960000123456", false), ("11632960000", false), ("+441632960000", false), ("01632 960000", false) };

        foreach (var (number, valid) in cases)
        {
            vm.MobileNumber = vm.HomeNumber = vm.WorkNumber = number;
            // The SMS choice is expected for any non-empty mobile value, valid or not.
            Assert.Equal((number, valid, valid, valid, number != ""),
                (number, vm.IsMobileNumberValid, vm.IsHomeNumberValid, vm.IsWorkNumberValid, vm.ShowReceiveSmsCommunication));
        }
    }

    [Fact]
    public void EmailIsRequiredAndMustMatchThePattern()
    {
        var vm = new ContactDetailsViewModel();
        Phone.Pump();
        // The address with an apostrophe, a plus sign and a multi-part domain must pass. A domain
        // without a dot and a doubled dot must fail.
        var cases = new[] { ("", false, "Please enter your email address"), ("jane.o'neil+home@mail.example.co.uk", true, null),
            ("jane@example", false, "Please enter a valid email address"), ("jane..smith@example.com", false, "Please enter a valid email address") };

        foreach (var (email, valid, error) in cases)
        {
            vm.Email = email;
            Assert.Equal((email, valid, error), (email, vm.IsEmailValid, vm.EmailValidationError));
        }
    }

    [Fact]
    public void AnyInvalidPhoneNumberBlocksSaving()
    {
        Link();
        var vm = new ContactDetailsViewModel();
        Phone.Pump();
        // Each pass sets all three numbers valid and then spoils one, so each field is shown to
        // block saving on its own.
        var fields = new (string Name, Action<string> Set)[] { ("mobile", v => vm.MobileNumber = v), ("home", v => vm.HomeNumber = v), ("work", v => vm.WorkNumber = v) };
        foreach (var (name, set) in fields)
        {
            foreach (var field in fields) field.Set("01632960000");
            set(" 01632960000"); // the site trims it and would accept it
            vm.Save.Execute(null);
            Phone.Pump();
            // Response staying null shows that no save was sent.
            Assert.True(vm.Response == null, $"saved with an invalid {name} number");
        }

        // The last pass left the work number invalid, so restoring it makes every field valid. The
        // save must then return a valid response.
        fields[2].Set("01632960000");
        vm.Save.Execute(null);
        Phone.Pump();
        Assert.True(vm.Response?.IsValid);
    }

    [Fact]
    public void ArticleLinksOpenPagesAndAppLinksAndRefuseTheRest()
    {
        // An article page provides the link handling exercised below.
        Do("tap Hints & Tips", "tap Heating help", "tap Top up your boiler pressure");

        // A guide:article link opens a MarkdownPage, taking its title from the URL-decoded query.
        var screen = Do("link guide:article?title=Bleed%20a%20radiator&content=bleed-radiator&intro=x");
        Assert.Contains("== Bleed a radiator (MarkdownPage) ==", screen);
        Assert.Contains("air is trapped inside", screen);

        // A local: file link with "nofooter" opens without the "Still stuck?" footer.
        screen = Do("back", "link local:hints/stopcock.md?title=Find%20your%20stopcock&nofooter");
        Assert.Contains("== Find your stopcock (MarkdownPage) ==", screen);
        Assert.DoesNotContain("Still stuck?", screen);

        // A missing local file still opens a titled page. It reports an analytics error and must
        // not leave the busy indicator on.
        screen = Do("back", "link local:hints/missing.md?title=Missing");
        Assert.Contains("== Missing (MarkdownPage) ==", screen);
        Assert.Contains("[analytics] error", screen);
        Assert.DoesNotContain("(busy)", screen);

        Assert.Contains("(ContactUsPage)", Do("back", "link app:contact-us"));
        Do("tap ic_close_white_24dp");

        // A tel: link from an article neither dials nor opens a web view.
        screen = Do("link tel:01632960000");
        Assert.DoesNotContain("web: ", screen);
        Assert.DoesNotContain("[dialer]", screen);
        // Links to the site go out through Launcher.OpenAsync, while the embedded video address
        // opens in the in-app web view.
        screen = Do("link https://www.homecover.example/uk/living");
        Assert.DoesNotContain("web: ", screen);
        Assert.Contains("Launcher.OpenAsync", screen);
        Assert.Contains("web: https://www.youtube.com/embed/abc", Do("link https://www.youtube.com/embed/abc"));
    }

    [Fact]
    public void ChatIsOpenFromOpeningUntilJustBeforeClosing()
    {
        var hours = new Hours();
        DependencyService.RegisterSingleton<IChatServices>(hours);
        // The current time in hours. 0.1 hours is six minutes, so opening six minutes from now
        // counts as closed, and closing at exactly now also counts as closed.
        var now = DateTime.Now.TimeOfDay.TotalHours;
        var cases = new[] { (now - 1, now + 1, true), (now, now + 1, true), (now + 0.1, now + 1, false), (now - 1, now, false) };

        foreach (var (open, close, expected) in cases)
        {
            hours.Today = new OpeningHours { Open = open, Close = close };
            // The view model is built with nulls only to read IsChatOpen from the registered
            // hours.
            Assert.Equal((open, close, expected), (open, close, new ContactUsViewModel(null, null, null).IsChatOpen));
        }
    }

    [Fact]
    public void EntryBehaviorsNotifyIsMatchAndTakeNullTextAndNoRegex()
    {
        // The same entry carries a regex matcher, a matcher with no regex, and a one-character
        // upper-casing validator.
        var entry = new Entry();
        var match = new EntryMatchRegExp { Regex = "^[A-Z]$" };
        var any = new EntryMatchRegExp();
        entry.Behaviors.Add(match);
        entry.Behaviors.Add(any);
        entry.Behaviors.Add(new EntryValidation { MaxLength = 1, ToUpper = true });
        // Binding a label to IsMatch shows that the matcher raises property-change notices.
        var shown = new Label { BindingContext = match };
        shown.SetBinding(Label.TextProperty, nameof(EntryMatchRegExp.IsMatch));

        // The validator turns "j" into "J", which then matches. With null text the regex matcher
        // reports false, while the one without a regex still reports true.
        entry.Text = "j";
        Assert.Equal(("J", "True", true), (entry.Text, shown.Text, any.IsMatch));
        entry.Text = null;
        Assert.Equal((null, "False", true), (entry.Text, shown.Text, any.IsMatch));
    }

    [Fact]
    public void TimerCancelByNameStopsOnlyThatNameAndReplaceCancelsTheEarlierOne()
    {
        var fired = new List<string>();
        new Timer(() => fired.Add("a1"), 1, "a");
        new Timer(() => fired.Add("a2"), 1, "a");
        new Timer(() => fired.Add("b"), 1, "b");
        new Timer(() => fired.Add("r1"), 1, "r");
        // The true flag makes this timer replace the earlier "r" timer. Cancel removes both "a"
        // timers.
        new Timer(() => fired.Add("r2"), 1, "r", true);
        Timer.Cancel("a");

        Phone.Pump(TimeSpan.FromSeconds(2));
        // Sorting makes the check independent of firing order.
        Assert.Equal(new[] { "b", "r2" }, fired.OrderBy(f => f));
    }

    [Fact]
    public void OfflineAccountAndContactDetailsShowNoConnectivityUntilTryAgain()
    {
        Link();
        // The environment variable puts the app offline. The finally block clears it even if an
        // assertion fails, so later loads can reach the site.
        Environment.SetEnvironmentVariable("IXNOVIK_OFFLINE", "1");
        try
        {
            var screen = Do("tap Account", "tap View your products");
            Assert.Contains("[Try again]", screen);
            Assert.DoesNotContain("Your policies", screen);
            Assert.Contains("No internet connection", Do("back", "tap Update your contact details"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("IXNOVIK_OFFLINE", null);
        }

        // Once back online, Try again reloads the contact details.
        Assert.Contains("Email: jane.smith@example.com", Do("tap Try again"));
    }
}
