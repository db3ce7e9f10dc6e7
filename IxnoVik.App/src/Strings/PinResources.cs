/*
 * Fixed texts for entering, creating, changing and confirming the PIN, and for the alerts on a
 * mismatch, a refused PIN, a forgotten PIN and too many attempts.
 */
namespace IxnoVik.App
{
    /// <summary>
    /// Text for the PIN screens.
    /// </summary>
    public static class PinResources
    {
        public static string EnterTitle => "Enter your PIN";
        /// <summary>
        /// The texts promise four digits, but AuthService stores a hash of any string it is given.
        /// </summary>
        public static string EnterDescription => "Enter your 4-digit PIN to continue";
        public static string CreateTitle => "Create a PIN";
        public static string CreateDescription => "Choose a 4-digit PIN to keep your account secure";
        public static string UpdateTitle => "Change your PIN";
        public static string UpdateDescription => "Choose a new 4-digit PIN";
        public static string ConfirmTitle => "Confirm your PIN";
        public static string ConfirmDescription => "Enter your PIN again to confirm it";
        public static string ConfirmUpdateDescription => "Enter your new PIN again to confirm it";
        public static string ConfirmErrorTitle => "PINs didn't match";
        public static string ConfirmErrorMessage => "Please choose your PIN again";
        /// <summary>
        /// Pairs with AuthService.DeniedPins, the list of easily guessed PINs such as 1234 or 0000
        /// that a caller can refuse.
        /// </summary>
        public static string DeniedPinTitle => "Choose another PIN";
        public static string DeniedPinMessage => "That PIN is too easy to guess. Please choose a different one.";
        public static string DeniedPinAccept => "OK";
        public static string ForgotAlertTitle => "Forgotten your PIN?";
        public static string ForgotAlertMessage => "You'll be logged out and will need to log in again to set a new PIN.";
        public static string ForgotAlertAccept => "Log out";
        public static string ForgotAlertCancel => "Cancel";
        /// <summary>
        /// Relates to AuthService.PinAttempts, which counts wrong entries; AuthService itself sets
        /// no limit on that count.
        /// </summary>
        public static string MaxAttemptErrorTitle => "Too many attempts";
        public static string MaxAttemptErrorMessage => "You've entered the wrong PIN too many times, so you've been logged out. Please log in again.";
        public static string MaxAttemptErrorAccept => "OK";
    }
}
