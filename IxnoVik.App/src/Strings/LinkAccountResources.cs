/*
 * Fixed texts for linking an account: field errors for empty or invalid input, texts for the
 * refusals that AuthResponse describes, and the alert shown when linking fails, with its call and
 * cancel buttons.
 */
namespace IxnoVik.App
{
    /// <summary>
    /// Text for the link account screen.
    /// </summary>
    public static class LinkAccountResources
    {
        public static string NoSurnameError => "Please enter your surname";
        public static string InvalidSurnameError => "Please enter a valid surname";
        public static string NoInitialError => "Please enter your first initial";
        /// <summary>
        /// This is only text, so changing the rule that the message states means changing this text
        /// as well.
        /// </summary>
        public static string InvalidInitialError => "Please enter your initial as a capital letter";
        public static string NoPolicyNumberError => "Please enter your policy number";
        public static string NoPostcodeError => "Please enter your postcode";
        public static string InvalidPostcodeError => "Please enter a valid UK postcode in capitals";
        public static string CompleteAllFieldsError => "Please complete all fields";
        /// <summary>
        /// These three match the refusal codes 002, 003 and 004 described on AuthResponse, in that
        /// order.
        /// </summary>
        public static string NoActivePoliciesError => "We couldn't find an active policy with these details";
        public static string PolicyCancelledError => "This policy has been cancelled";
        public static string InvalidCredentialsError => "We couldn't find a customer with these details";
        public static string UnknownResponseError => "Something went wrong. Please try again";
        /// <summary>
        /// The title shared by the alerts below.
        /// </summary>
        public static string AlertTitle => "Sorry";
        public static string NoActivePoliciesAlert => "You don't have an active policy with us. Please call us if you think this is wrong.";
        public static string NoUserAlert => "We couldn't match these details to an active policy. Please check them or call us.";
        public static string TechnicalErrorMessage => "We couldn't link your account because of a technical problem. Please try again later or call us.";
        public static string CallIxnovik => "Call IxnoVik";
        public static string Cancel => "Cancel";
    }
}
