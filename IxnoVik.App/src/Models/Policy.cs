/*
 * Shapes of the appointments answer: each policy holds its claim jobs, and each job holds its
 * appointment date and claim address, filled from the snake_case JSON names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxnoVik.App.Models
{
    /// <summary>
    /// One element of the list that the appointments call returns.
    /// </summary>
    public class Policy
    {
        [JsonProperty("policy_number")]
        public string PolicyNumber { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("claim_jobs")]
        public ICollection<ClaimJob> ClaimJobs { get; set; }
    }

    public class ClaimJob
    {
        [JsonProperty("job_number")]
        public string JobNumber { get; set; }

        [JsonProperty("job_status")]
        public string JobStatus { get; set; }

        [JsonProperty("display_job_status")]
        public string DisplayJobStatus { get; set; }

        /// <summary>
        /// Non-nullable, so a job without this key keeps DateTime.MinValue.
        /// </summary>
        [JsonProperty("appointment_date")]
        public DateTime AppointmentDate { get; set; }

        [JsonProperty("claim_address")]
        public ClaimAddress ClaimAddress { get; set; }
    }

    /// <summary>
    /// Every part is a string and is null when its key is missing.
    /// </summary>
    public class ClaimAddress
    {
        [JsonProperty("house_number")]
        public string HouseNumber { get; set; }

        [JsonProperty("flat_number")]
        public string FlatNumber { get; set; }

        [JsonProperty("address_line1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("address_line2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("post_code")]
        public string PostCode { get; set; }
    }
}
