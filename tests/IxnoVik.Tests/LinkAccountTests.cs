/*
 * Checks LinkAccountViewModel's field rules directly on fresh models, then the link page through
 * screen commands. The screen tests cover quick double skips and refused link attempts, which
 * offer a call. Field rules are read through reflection, so each field needs matching
 * {Field}ValidationError and Is{Field}Valid properties.
 */
using IxnoVik.App.ViewModels;
using Xunit;

namespace IxnoVik.Tests;

public class LinkAccountTests : AppTest
{
    /// <summary>
    /// Each model gets the app's navigation, its own unfinished TaskCompletionSource, and an alert
    /// callback that always answers false. No confirmation can move a bare model on.
    /// </summary>
    LinkAccountViewModel NewModel() =>
        new LinkAccountViewModel(Phone.App.MainPage.Navigation, new TaskCompletionSource<bool>(), (t, m, a, c) => Task.FromResult(false));

    [Fact]
    public void FieldsShowMissingOrInvalidErrors()
    {
        const string noSurname = "Please enter your surname", badSurname = "Please enter a valid surname",
            noPostcode = "Please enter your postcode", badPostcode = "Please enter a valid UK postcode in capitals",
            noPolicy = "Please enter your policy number";
        // A null error means the value must be accepted. Apostrophes (straight or curly), hyphens
        // and spaces are allowed in surnames, but one letter or a digit is not. An initial must be
        // one capital. " 1 " must give the same error as an empty policy number. Postcodes must be
        // in capitals, with or without the space.
        var cases = new (string Field, string Value, string Error)[]
        {
            ("Surname", "", noSurname), ("Surname", "S", badSurname), ("Surname", "Sm1th", badSurname),
            ("Surname", "O'Neil-Smith", null), ("Surname", "D’Arcy", null), ("Surname", "Van Dyke", null),
            ("Initial", "", "Please enter your first initial"), ("Initial", "j", "Please enter your initial as a capital letter"), ("Initial", "J", null),
            ("PolicyNumber", "", noPolicy), ("PolicyNumber", " 1 ", noPolicy), ("PolicyNumber", "HC1000001", null),
            ("Postcode", "  ", noPostcode), ("Postcode", "sw1a 1aa", badPostcode), ("Postcode", "SW1A1AA", null),
            ("Postcode", "GIR 0AA", null), ("Postcode", "M1 1AE", null), ("Postcode", "B33 8TH", null), ("Postcode", "CR2 6XH", null), ("Postcode", "W1A 0AX", null),
        };
        var type = typeof(LinkAccountViewModel);
        foreach (var (field, value, error) in cases)
        {
            var vm = NewModel();
            // The property is set by name, and the same name builds the error and validity
            // property names read below.
            type.GetProperty(field).SetValue(vm, value);
            // Postcode is only checked when ValidatePostcode is called. The other fields are
            // checked as they are set.
            if (field == "Postcode") vm.ValidatePostcode();
            var shown = ((string)type.GetProperty(field + "ValidationError").GetValue(vm), (bool)type.GetProperty("Is" + field + "Valid").GetValue(vm));
            // Field and value go into both tuples so a failure names the case. The validity flag
            // must be true exactly when no error is expected.
            Assert.Equal((field, value, error, error == null), (field, value, shown.Item1, shown.Item2));
        }
    }

    [Fact]
    public void PostcodeIsTrimmedAndLinkShowsOnlyWhenAllFourAreValid()
    {
        var vm = NewModel();
        vm.Surname = "Smith";
        vm.Initial = "J";
        vm.PolicyNumber = "HC1000001";
        // With the postcode still unset, the link stays hidden even though the other three fields
        // are valid.
        Assert.False(vm.ShowLink);

        vm.Postcode = " SW1A 1AA ";
        // ValidatePostcode trims the surrounding spaces before it checks, so the padded value
        // passes and is stored trimmed.
        vm.ValidatePostcode();
        Assert.Equal("SW1A 1AA", vm.Postcode);
        Assert.True(vm.ShowLink);

        // Clearing a valid field again hides the link straight away.
        vm.Initial = "";
        Assert.False(vm.ShowLink);
    }

    [Fact]
    public void SkipThenBackOrSkipAgainClosesLinkPageOnce()
    {
        // Each string runs two commands separated by ";", so the second acts while the page is
        // still closing. Both orders must close the page once without a crash and leave Home
        // selected, which is marked with asterisks.
        foreach (var quick in new[] { "tap Skip ; back", "tap Skip ; tap Skip" })
        {
            Assert.Contains("(LinkAccountPage)", Do("tap Account"));
            var screen = Do(quick);
            Assert.DoesNotContain("[crash]", screen);
            Assert.Contains("tabs: *Home* |", screen);
        }
    }

    [Theory]
    [InlineData("Brown", "A", "HC1000002", "M1 1AE", "We couldn't find an active policy with these details")]
    [InlineData("Green", "P", "HC1000003", "B1 1AA", "This policy has been cancelled")]
    [InlineData("Jones", "K", "HC1000009", "N1 9GU", "We couldn't find a customer with these details")]
    public void RefusedLinkShowsItsErrorAndOffersCall(string surname, string initial, string policy, string postcode, string error)
    {
        // Each row's details are refused by the site with its own message.
        var screen = Do("tap Account", $"type Surname {surname}", $"type Initial {initial}", $"type PolicyNumber {policy}", $"type Postcode {postcode}", "tap Next");
        Assert.Contains("!! yes = Call IxnoVik, no = Cancel", screen);

        // "no" cancels the offered call and returns to the page, which then shows the refusal
        // message.
        screen = Do("no");
        Assert.Contains("(LinkAccountPage)", screen);
        Assert.Contains(error, screen);
        Assert.DoesNotContain("[dialer]", screen);

        // Tapping Next again repeats the refusal, and "yes" this time dials.
        Do("tap Next");
        Assert.Contains("[dialer] calling 01632960000", Do("yes"));
    }
}
