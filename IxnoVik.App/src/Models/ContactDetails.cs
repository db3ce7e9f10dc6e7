/*
 * Shapes of the JSON that the contact details endpoints return, mapped by the snake_case names in
 * the attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxnoVik.App.Models
{
    /// <summary>
    /// Read from the site and sent back field by field on save; Policies is only ever read.
    /// </summary>
    public class ContactDetails
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("mobile_number")]
        public string MobileNumber { get; set; }

        [JsonProperty("home_number")]
        public string HomeNumber { get; set; }

        [JsonProperty("work_number")]
        public string WorkNumber { get; set; }

        [JsonProperty("receive_email_communication")]
        public bool ReceiveEmailCommunication { get; set; }

        [JsonProperty("receive_sms_communication")]
        public bool ReceiveSmsCommunication { get; set; }

        [JsonProperty("policies")]
        public ICollection<string> Policies { get; set; }
    }

    /// <summary>
    /// The save's answer: IsValid, together with the list of error texts the site returns.
    /// </summary>
    public class UpdateContactDetailsValidationResults
    {
        [JsonProperty("is_valid")]
        public bool IsValid { get; set; }

        [JsonProperty("errors")]
        public ICollection<string> Errors { get; set; }
    }
}
