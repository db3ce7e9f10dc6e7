/*
 * Keeps one customer's session across restarts. A password or refresh grant fills the tokens, a
 * follow-up user request or a successful link fills the four identity fields, and a PIN hash with
 * an attempt counter guards reopening the app. Every property reads from the in-memory _values
 * cache, and every write goes to both the cache and the device settings, so Init must run before
 * the first read. IsLoggedIn, the identity that other services send and the check in GetTokenAsync
 * all depend on this shared state.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Login state, tokens, the customer's four identity fields and the PIN. Each value is kept in
    /// CrossSettings under its property name, so it outlives a restart; Init loads them. Every
    /// change of login state is announced with the "CredentialsUpdated" message.
    /// </summary>
    public class AuthService : IAuthService
    {
        /// <summary>
        /// These are the string settings that Init loads with a null default and that the delete
        /// clears; a new string property left out of this list is neither restored after a restart
        /// nor wiped.
        /// </summary>
        private static readonly string[] TextKeys =
        {
            nameof(Username), nameof(Surname), nameof(Initial), nameof(PolicyNumber), nameof(Postcode),
            nameof(AccessToken), nameof(RefreshToken), nameof(Scope), nameof(Token_Type), nameof(Expires_In), nameof(PinHash)
        };

        /// <summary>
        /// Get reads only this cache, so before Init each property returns the default of its type.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// Repeated digits and four-digit runs up and down, 24 in all; nothing in this class reads
        /// the list, and SetPinAsync hashes whatever it is given.
        /// </summary>
        public string[] DeniedPins { get; } =
        {
            "0000", "1111", "2222", "3333", "4444", "5555", "6666", "7777", "8888", "9999",
            "0123", "1234", "2345", "3456", "4567", "5678", "6789",
            "9876", "8765", "7654", "6543", "5432", "4321", "3210"
        };

        /// <summary>
        /// Depends only on Surname, which both a full login and a successful link set, so a linked
        /// customer without tokens counts as logged in.
        /// </summary>
        public bool IsLoggedIn => Surname != null;
        /// <summary>
        /// The caller's member name is the key, so renaming a property changes its settings key and
        /// loses the value already stored.
        /// </summary>
        public string Username { get => Get<string>(); private set => Set(value); }
        public string AccessToken { get => Get<string>(); private set => Set(value); }
        public string RefreshToken { get => Get<string>(); private set => Set(value); }
        public string Scope { get => Get<string>(); private set => Set(value); }
        public string Token_Type { get => Get<string>(); private set => Set(value); }
        public string Expires_In { get => Get<string>(); private set => Set(value); }
        public string Error { get; private set; }
        public string Surname { get => Get<string>(); private set => Set(value); }
        public string Initial { get => Get<string>(); private set => Set(value); }
        public string PolicyNumber { get => Get<string>(); private set => Set(value); }
        public string Postcode { get => Get<string>(); private set => Set(value); }
        public int PinAttempts { get => Get<int>(); private set => Set(value); }
        public bool UseFingerprint { get => Get<bool>(); set => Set(value); }
        public bool IsInactiveUser { get => Get<bool>(); set => Set(value); }
        private string PinHash { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// Held in UTC and not listed in TextKeys; its MinValue default makes GetTokenAsync treat a
        /// missing expiry as already passed.
        /// </summary>
        private DateTime TokenExpiry { get => Get<DateTime>(); set => Set(value); }

        public void Init()
        {
            foreach (var key in TextKeys)
                Load(key, (string)null);
            Load(nameof(PinAttempts), 0);
            Load(nameof(UseFingerprint), false);
            Load(nameof(IsInactiveUser), false);
            Load(nameof(TokenExpiry), DateTime.MinValue);
        }

        /// <summary>
        /// Returns the token answer, with its error, whether or not the login completes;
        /// CredentialsUpdated is sent only after both the grant and the user request succeed. If
        /// the user request fails, only AccessToken is cleared, and the refresh token and expiry
        /// stay as stored.
        /// </summary>
        public async Task<object> GetTokensOnLogin(string username, string password)
        {
            var answer = await RequestTokensAsync(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", username },
                { "password", password }
            });

            if (AccessToken == null)
                return answer;

            // Without the customer's details the login is not complete.
            if (await GetUserDataFromAPI(AccessToken))
                MessagingCenter.Send(this, "CredentialsUpdated");
            else
                AccessToken = null;

            return answer;
        }

        public async Task<bool> GetUserDataFromAPI(string accessToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "uk/app/user");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await Http.Client.SendAsync(request);
            if (!response.IsSuccessStatusCode)
                return false;

            // A missing key reads as null, so a body without a surname leaves IsLoggedIn false
            // even though true is returned.
            var user = JObject.Parse(await response.Content.ReadAsStringAsync());
            Username = (string)user["username"];
            Surname = (string)user["surname"];
            Initial = (string)user["initial"];
            PolicyNumber = (string)user["policy_number"];
            Postcode = (string)user["post_code"];
            return true;
        }

        public async Task<AuthResponse> TryLinkAccountAsync(string surname, string initial, string policyNumber, string postcode)
        {
            // The status code is not checked; the body is parsed as an AuthResponse either way.
            var response = await Http.Client.PostAsync("uk/app/link-account", new FormUrlEncodedContent(Identity(surname, initial, policyNumber, postcode)));
            var answer = JsonConvert.DeserializeObject<AuthResponse>(await response.Content.ReadAsStringAsync());
            // Only code "001" stores the fields and sends the message; e.g. "002" returns the
            // answer with nothing changed.
            if (answer.Code == "001")
            {
                Surname = surname;
                Initial = initial;
                PolicyNumber = policyNumber;
                Postcode = postcode;
                MessagingCenter.Send(this, "CredentialsUpdated");
            }

            return answer;
        }

        public async Task<bool> RefreshAccessToken()
        {
            if (RefreshToken == null)
                return false;

            // A network or parsing failure gives false; a refused grant clears AccessToken, so a
            // failed refresh also drops the token held before it.
            try
            {
                await RequestTokensAsync(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "refresh_token", RefreshToken }
                });
                return AccessToken != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> GetTokenAsync()
        {
            // A stored token is reused until TokenExpiry; e.g. expires_in "3600" gives one hour,
            // after which the refresh grant runs.
            return (AccessToken != null && DateTime.UtcNow < TokenExpiry) || await RefreshAccessToken();
        }

        public Task SetPinAsync(string pin)
        {
            // Stores only the hash and does not reset PinAttempts.
            PinHash = Hash(pin);
            return Task.CompletedTask;
        }

        public bool ValidatePin(string pin)
        {
            var valid = PinHash == Hash(pin);
            // The counter is persisted: wrong, wrong, right gives 1, 2, 0, and no limit is applied
            // here.
            PinAttempts = valid ? 0 : PinAttempts + 1;
            return valid;
        }

        public void DoFingerprintLogin()
        {
            PinAttempts = 0;
            AnalyticsHelper.LogEvent("login", new Dictionary<string, string> { { "method", "fingerprint" } });
        }

        /// <summary>
        /// The site's answer is not checked: once it was reached, the device forgets everything.
        /// </summary>
        public async Task<bool> DeleteServerAndClientData()
        {
            var form = Identity(Surname, Initial, PolicyNumber, Postcode);
            if (RefreshToken != null)
                form["refresh_token"] = RefreshToken;

            // If the site can't be reached, nothing on the device is cleared.
            try
            {
                await Http.Client.PostAsync("uk/app/delete-data", new FormUrlEncodedContent(form));
            }
            catch (Exception)
            {
                return false;
            }

            foreach (var key in TextKeys)
                Set((string)null, key);
            PinAttempts = 0;
            UseFingerprint = false;
            IsInactiveUser = false;
            TokenExpiry = DateTime.MinValue;
            MessagingCenter.Send(this, "CredentialsUpdated");
            return true;
        }

        /// <summary>
        /// Posts to the token endpoint and keeps the answer; a refused grant leaves AccessToken
        /// null and Error set.
        /// </summary>
        private async Task<TokenAnswer> RequestTokensAsync(Dictionary<string, string> form)
        {
            var response = await Http.Client.PostAsync("token", new FormUrlEncodedContent(form));
            var answer = JsonConvert.DeserializeObject<TokenAnswer>(await response.Content.ReadAsStringAsync());
            Error = answer.Error;
            // Assigned even when null; this is how a refused grant clears the current token.
            AccessToken = answer.AccessToken;
            // The other fields change only on success, so a refused refresh keeps the old refresh
            // token.
            if (AccessToken != null)
            {
                RefreshToken = answer.RefreshToken;
                Scope = answer.Scope;
                Token_Type = answer.TokenType;
                Expires_In = answer.ExpiresIn;
                // An unparsable value leaves seconds at 0, so the expiry is the current moment and
                // the next GetTokenAsync refreshes.
                int.TryParse(answer.ExpiresIn, out var seconds);
                TokenExpiry = DateTime.UtcNow.AddSeconds(seconds);
            }

            return answer;
        }

        /// <summary>
        /// The four identity fields every customer-data call sends.
        /// </summary>
        internal static Dictionary<string, string> Identity(string surname, string initial, string policyNumber, string postcode)
        {
            return new Dictionary<string, string>
            {
                { "surname", surname },
                { "initial", initial },
                { "policy_number", policyNumber },
                { "post_code", postcode }
            };
        }

        private static string Hash(string pin) => DependencyService.Get<IEncryption>().GetHash(pin);

        private T Get<T>([CallerMemberName] string key = null)
        {
            // The unboxing cast needs the stored object to be exactly T, which holds because Load
            // and Set store each key with its property's type.
            return _values.TryGetValue(key, out var value) ? (T)value : default(T);
        }

        private void Set<T>(T value, [CallerMemberName] string key = null)
        {
            _values[key] = value;
            CrossSettings.Current.AddOrUpdateValue(key, value);
        }

        private void Load<T>(string key, T defaultValue)
        {
            _values[key] = CrossSettings.Current.GetValueOrDefault(key, defaultValue);
        }

        private class TokenAnswer
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonProperty("expires_in")]
            public string ExpiresIn { get; set; }

            [JsonProperty("scope")]
            public string Scope { get; set; }

            [JsonProperty("error")]
            public string Error { get; set; }
        }
    }
}
