/*
 * Tests the PIN lock: unlocking at start, going to the background, the lock-out after five wrong
 * PINs, the forgotten-PIN logout, the rules for creating a PIN, and changing it. Link creates the
 * account and PIN used by Start and EnterPin.
 */
using Xunit;

namespace IxnoVik.Tests;

public class PinTests : AppTest
{
    /// <summary>
    /// This is never the account's PIN, and it is accepted wherever a new PIN is chosen.
    /// </summary>
    const string Wrong = "1357";

    [Fact]
    public void RightPinAtStartUnlocks()
    {
        Link();
        Assert.Contains("Enter your PIN", Start());
        // Back on the PIN screen sends the app to the background, with the PIN screen still in
        // place.
        var screen = Do("back");
        Assert.Contains("the app goes to the background", screen);
        Assert.Contains("Enter your PIN", screen);

        screen = EnterPin(Pin);
        Assert.Contains("(HomePage)", screen);
        Assert.Contains("Policy number: HC1000001", screen);

        Start();
        // After a restart the PIN is typed by single taps, with one extra digit. Once a second of
        // pending work has run, HomePage must be showing.
        Do("tap 2 ; tap 5 ; tap 8 ; tap 0 ; tap 1");
        Phone.Pump(TimeSpan.FromSeconds(1));
        Assert.Contains("(HomePage)", Phone.Screen());
    }

    [Fact]
    public void FifthWrongPinLogsOut()
    {
        Link();
        Start();
        // The first four wrong PINs give no alert. The fifth gives the alert, and confirming it
        // logs out.
        for (int i = 0; i < 4; i++) Assert.DoesNotContain("!! alert", EnterPin(Wrong));

        Assert.Contains("!! alert: Too many attempts", EnterPin(Wrong));
        var screen = Do("yes");
        Assert.Contains("(HomePage)", screen);
        Assert.Contains("[Get started]", screen);
        Assert.DoesNotContain("Enter your PIN", Start());
    }

    [Fact]
    public void WrongPinCountResetsOnRightPinAndOutlivesRestart()
    {
        Link();
        Start();
        // Two misses followed by the right PIN clear the count. After the restart, four more
        // misses and another Start still leave the PIN screen, so the count survives the restart
        // and the fifth miss locks out.
        EnterPin(Wrong);
        EnterPin(Wrong);
        EnterPin(Pin);
        Start();
        for (int i = 0; i < 4; i++) EnterPin(Wrong);
        Assert.Contains("Enter your PIN", Start());

        Assert.Contains("!! alert: Too many attempts", EnterPin(Wrong));
    }

    [Fact]
    public void ForgottenPinLogsOutOnlyWhenConfirmed()
    {
        Link();
        Start();
        // Answering "no" to the forgotten-PIN question keeps the PIN screen.
        Assert.Contains("Enter your PIN", Do("tap Forgotten your PIN?", "no"));

        var screen = Do("tap Forgotten your PIN?", "yes");
        Assert.Contains("(HomePage)", screen);
        Assert.Contains("[Get started]", screen);
    }

    [Fact]
    public void DeniedPinAndMismatchGoBackToCreate()
    {
        Do("tap Account", "type Surname Smith", "type Initial J", "type PolicyNumber HC1000001", "type Postcode SW1A 1AA", "tap Next");
        // Each easy PIN is refused with an alert, and confirming the alert returns to Create a
        // PIN.
        foreach (var easy in new[] { "0000", "1234", "4321" })
        {
            Assert.Contains("!! alert: Choose another PIN", EnterPin(easy));
            Assert.Contains("Create a PIN", Do("yes"));
        }

        EnterPin(Pin);
        // A confirmation that differs from the first PIN restarts creation. The new PIN and its
        // confirmation then reach the fingerprint page.
        Assert.Contains("PINs didn't match", EnterPin(Wrong));
        Assert.Contains("Confirm your PIN", EnterPin(Wrong));
        Assert.Contains("(EnableFingerprintPage)", EnterPin(Wrong));
    }

    [Fact]
    public void ChangedPinIsAskedAtNextStart()
    {
        Link();
        Do("tap Settings", "tap Change PIN");
        // The new PIN is entered twice, with no current PIN asked for.
        EnterPin(Wrong);
        Assert.Contains("!! Your PIN has been changed", EnterPin(Wrong));
        Do("yes");

        Start();
        // After the change, the old PIN is refused and the new one opens Home.
        Assert.Contains("Enter your PIN", EnterPin(Pin));
        Assert.Contains("(HomePage)", EnterPin(Wrong));
    }
}
