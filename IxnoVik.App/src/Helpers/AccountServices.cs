/*
 * Sends the customer's identity form to two site endpoints: one returns the contact details, the
 * other saves edits and returns validation results. Both go through PostAsync, which throws on a
 * non-success status and otherwise parses the JSON body into the requested type.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IxnoVik.App.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Reads and saves the customer's contact details on the site, identified by the four fields
    /// the auth service holds. A site error is thrown as an exception.
    /// </summary>
    public class AccountServices : IAccountServices
    {
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();

        /// <summary>
        /// Built afresh on each read from the auth service's current values, so a save can add its
        /// own keys without changing any other request.
        /// </summary>
        private Dictionary<string, string> Identity => AuthService.Identity(_auth.Surname, _auth.Initial, _auth.PolicyNumber, _auth.Postcode);

        public Task<ContactDetails> GetContactDetailsAsync()
        {
            return PostAsync<ContactDetails>("uk/app/contact-details", Identity);
        }

        public Task<UpdateContactDetailsValidationResults> SaveContactDetailsAsync(ContactDetails contactDetails)
        {
            var form = Identity;
            form["email"] = contactDetails.Email;
            form["mobile_number"] = contactDetails.MobileNumber;
            form["home_number"] = contactDetails.HomeNumber;
            form["work_number"] = contactDetails.WorkNumber;
            // The site receives the flags as the strings "true" or "false"; Policies is never sent
            // back.
            form["receive_email_communication"] = contactDetails.ReceiveEmailCommunication ? "true" : "false";
            form["receive_sms_communication"] = contactDetails.ReceiveSmsCommunication ? "true" : "false";
            return PostAsync<UpdateContactDetailsValidationResults>("uk/app/contact-details/update", form);
        }

        private static async Task<T> PostAsync<T>(string path, Dictionary<string, string> form)
        {
            // The path is relative, so it is resolved against the shared client's base address.
            var response = await Http.Client.PostAsync(path, new FormUrlEncodedContent(form));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
