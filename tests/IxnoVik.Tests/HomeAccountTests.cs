/*
 * Drives the home tab through text commands: logging out, the call-us prompt, and the policy list
 * with its document and phone links. Each Do call returns the screen text that the assertions
 * search.
 */
using Xunit;

namespace IxnoVik.Tests;

public class HomeAccountTests : AppTest
{
    [Fact]
    public void LogOutReturnsToLoggedOutHome()
    {
        // Log out needs a linked account. Afterwards the home screen drops the linked-only parts,
        // and a fresh Start no longer asks for a PIN.
        Link();

        var screen = Do("tap Home", "tap Log out");
        Assert.Contains("[Get started]", screen);
        Assert.DoesNotContain("[Log out]", screen);
        Assert.DoesNotContain("Policy number", screen);
        Assert.DoesNotContain("Enter your PIN", Start());
    }

    [Fact]
    public void CallUsAsksThenDialsOnlyOnYes()
    {
        Assert.Contains("!! Would you like to call us on 01632 960000?", Do("tap Call us"));
        // Answering "no" must not reach the dialer.
        Assert.DoesNotContain("[dialer]", Do("no"));

        Do("tap Call us");
        // The prompt shows the number with a space, but the dialer gets it without the space.
        Assert.Contains("[dialer] calling 01632960000", Do("yes"));
    }

    [Fact]
    public void PoliciesComeFromSiteAndOpenDocumentAndCall()
    {
        Link();

        var screen = Do("tap Account", "tap View your products");
        Assert.Contains("Boiler and Central Heating Cover", screen);
        Assert.Contains("Policy HC1000001", screen);

        // Tapping a document link in the policy list opens it in a WebViewPage titled Policy
        // Summary.
        screen = Do("link /uk/documents/HC1000001.pdf");
        Assert.Contains("== Policy Summary (WebViewPage) ==", screen);
        Assert.Contains("HC1000001.pdf", screen);

        Do("back");
        // A tel: link on the policy list asks for confirmation before dialing.
        Assert.Contains("!! Call IxnoVik on 01632960000?", Do("link tel:01632960000"));
        Assert.Contains("[dialer] calling 01632960000", Do("yes"));
    }
}
