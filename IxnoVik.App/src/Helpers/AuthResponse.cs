using Newtonsoft.Json;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// The site's answer to link-account: Code 001 linked, 002 no active policy, 003 cancelled,
    /// 004 no such customer.
    /// </summary>
    public class AuthResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
