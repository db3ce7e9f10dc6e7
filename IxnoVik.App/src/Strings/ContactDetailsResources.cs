/*
 * Fixed texts for contact details validation: one for an empty email and one for each field that
 * fails its check.
 */
namespace IxnoVik.App
{
    /// <summary>
    /// Text for the contact details screen.
    /// </summary>
    public static class ContactDetailsResources
    {
        /// <summary>
        /// Each getter returns the same constant text every time.
        /// </summary>
        public static string NoEmailError => "Please enter your email address";
        public static string InvalidEmailError => "Please enter a valid email address";
        public static string InvalidMobileNumberError => "Please enter a valid mobile number";
        public static string InvalidHomeNumberError => "Please enter a valid home number";
        public static string InvalidWorkNumberError => "Please enter a valid work number";
    }
}
