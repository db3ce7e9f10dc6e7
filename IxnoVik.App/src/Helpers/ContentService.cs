/*
 * Fetches policy and claim content for the signed-in customer, identified by the surname, initial,
 * policy number and postcode held by the auth service. Policies are POSTed as form data through
 * the shared HTTP client. Claims come either as a full URL built from the LogClaim template or as
 * a page body fetched by GET.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public class ContentService : IContentService
    {
        /// <summary>
        /// Both services are looked up when the instance is created, so they must be registered
        /// before that.
        /// </summary>
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IWebAddressService _webService = DependencyService.Get<IWebAddressService>();

        /// <summary>
        /// Built again on each access, so each request gets its own content object.
        /// </summary>
        private FormUrlEncodedContent FormData => new FormUrlEncodedContent(
            new Dictionary<string, string>
                {
                        { "surname", _auth.Surname },
                        { "initial", _auth.Initial },
                        { "policy_number", _auth.PolicyNumber },
                        { "post_code", _auth.Postcode }
                });

        public async Task<string> GetPoliciesAsync()
        {
            // Relative path, resolved against the shared client's base address; an error status
            // throws before the body is read.
            var response = await Http.Client.PostAsync("uk/app/policies", FormData);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public string GetClaims()
        {
            // Argument order must match the template's placeholders: {0} policy number, {1}
            // initial, {2} surname, {3} postcode.
            return string.Format(_webService.LogClaim, WebUtility.UrlEncode(_auth.PolicyNumber), WebUtility.UrlEncode(_auth.Initial), WebUtility.UrlEncode(_auth.Surname), WebUtility.UrlEncode(_auth.Postcode));
        }

        public async Task<string> GetClaimsAsync()
        {
            // As in GetClaims, the values are URL encoded.
            string url = string.Format("uk/ClaimsV3/make-a-claim?sc_device=IxnovikApp&policy_number={0}&initial={1}&surname={2}&post_code={3}", WebUtility.UrlEncode(_auth.PolicyNumber), WebUtility.UrlEncode(_auth.Initial), WebUtility.UrlEncode(_auth.Surname), WebUtility.UrlEncode(_auth.Postcode));
            var response = await Http.Client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
