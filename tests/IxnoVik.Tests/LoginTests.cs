/*
 * Covers login from Settings: a good login creates a PIN and fills the home screen, a wrong
 * password or bad entry gives an alert and stays on the login page, and an account with no policy
 * gets its own note.
 */
using Xunit;

namespace IxnoVik.Tests;

public class LoginTests : AppTest
{
    /// <summary>
    /// Opens the login page from Settings, fills both fields and submits. It returns the screen
    /// that follows.
    /// </summary>
    string LogIn(string username, string password) =>
        Do("tap Settings", "tap Log in", $"type Username {username}", $"type Password {password}", "tap Log in");

    [Fact]
    public void UsernameLoginCreatesPinAndShowsCustomerOnHome()
    {
        // After a good login the PIN is entered twice, to create and confirm it. "Not now" then
        // passes the prompt that follows before Get started.
        Assert.Contains("Create a PIN", LogIn("jane.smith@example.com", "Passw0rd!"));
        EnterPin(Pin);
        EnterPin(Pin);
        Do("tap Not now", "tap Get started");

        var screen = Do("tap Home");
        Assert.Contains("jane.smith@example.com", screen);
        Assert.Contains("Policy number: HC1000001", screen);
        Assert.Contains("[Log out]", screen);
        Assert.DoesNotContain("[Get started]", screen);
    }

    [Fact]
    public void WrongPasswordShowsInvalidCredentialsAndStaysOnLogin()
    {
        var screen = LogIn("jane.smith@example.com", "wrong");

        Assert.Contains("(LoginPage)", screen);
        Assert.Contains("!! Invalid username or password", screen);
        // Dismissing the invalid-credentials alert must not lead on to PIN creation.
        Assert.DoesNotContain("Create a PIN", Do("yes"));
    }

    [Theory]
    [InlineData(" ", "Passw0rd!", "Username not specified")]
    [InlineData("jane.smith", "Passw0rd!", "Incorrect username format")]
    [InlineData("jane.smith@example.com", " ", "Password not specified")]
    public void InvalidEntriesShowTheirAlertAndStayOnLogin(string username, string password, string alert)
    {
        var screen = LogIn(username, password);

        Assert.Contains("!! " + alert, screen);
        Assert.Contains("(LoginPage)", Do("yes"));
    }

    [Fact]
    public void LoginWithoutPolicyShowsInactiveNote()
    {
        // This account logs in but has no active policy, so Home shows a note instead of a policy
        // number.
        LogIn("sam.grey@example.com", "Passw0rd!");
        EnterPin(Pin);
        EnterPin(Pin);
        Do("tap Not now", "tap Get started");

        var screen = Do("tap Home");
        Assert.Contains("sam.grey@example.com", screen);
        Assert.Contains("We can't find an active policy for you", screen);
    }
}
