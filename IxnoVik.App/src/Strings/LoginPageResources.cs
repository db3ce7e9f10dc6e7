/*
 * Fixed texts for the login screen's technical-error alert, with its call and cancel choices, and
 * for the prompt shown before the website opens in the browser.
 */
namespace IxnoVik.App
{
    /// <summary>
    /// Text for the login screen.
    /// </summary>
    public static class LoginPageResources
    {
        public static string AlertTitle => "Sorry";
        public static string TechnicalErrorMessage => "We couldn't log you in because of a technical problem. Please try again later or call us.";
        public static string CallIxnovik => "Call IxnoVik";
        public static string Cancel => "Cancel";
        public static string OpenBrowserMessage => "This will open our website in your browser. Do you want to continue?";
        public static string OpenBrowserAccept => "Open";
        public static string OpenBrowserCancel => "Cancel";
    }
}
