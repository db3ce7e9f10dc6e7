/*
 * Builds the app's absolute web addresses by appending fixed paths to HomePage, with the FAQ path
 * and survey address taken from the platform service. Each property is recomputed every time it is
 * read.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
	/// <summary>
	/// Absolute web links built from one site root, so changing HomePage moves all but Blog and
	/// Survey.
	/// </summary>
	public class WebAddressService : IWebAddressService
    {
        /// <summary>
        /// Looked up when the instance is created; Faqs and Survey depend on it.
        /// </summary>
        private readonly IPlatformWebAddressService _platformWebAddressService = DependencyService.Get<IPlatformWebAddressService>();

        public string HomePage => $"https://www.homecover.example";
		public string ChangeAddress => $"{HomePage}/uk/loggedin/change-address/eligibility";
		public string MyIxnoVik => $"{HomePage}/uk/loggedin/my-ixnovik";
		public string PrivacyPolicy => $"{HomePage}/uk/about/privacy-policy";
		public string Register => $"{HomePage}/uk/account/user-registration";
		public string ForgotUsername => $"{HomePage}/uk/account/forgotten-username";
		public string ForgotPassword => $"{HomePage}/uk/account/forgotten-password";
		public string ChangeUsername => $"{HomePage}/uk/loggedin/change-username";
		public string ChangePassword => $"{HomePage}/uk/loggedin/change-password";
		public string FastTrack => $"{HomePage}/uk/log-in-fasttrack";
		public string Blog => $"http://www.homecover.example/uk/living";
		/// <summary>
		/// Nothing is put between the two parts, so FaqsWithoutHostname must start with a slash, as
		/// the other paths here do.
		/// </summary>
		public string Faqs => $"{HomePage}{_platformWebAddressService.FaqsWithoutHostname}";
        public string Survey => _platformWebAddressService.Survey;
        /// <summary>
        /// Doubled braces come through interpolation as {0} to {3}, leaving a string.Format
        /// template. GetClaims fills it in this order: policy number, initial, surname, postcode.
        /// </summary>
        public string LogClaim => $"{HomePage}/uk/ClaimsV3/make-a-claim?sc_device=IxnovikApp&policy_number={{0}}&initial={{1}}&surname={{2}}&post_code={{3}}";
	}
}
