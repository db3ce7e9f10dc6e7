/*
 * Contract for sign-in state and flows: tokens from a username and password, token refresh, PIN
 * setup and checks with an attempt count and denied PINs, fingerprint login, and account linking
 * by surname, initial, policy number and postcode. ContentService reads Surname, Initial,
 * PolicyNumber and Postcode to identify the customer in its requests.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IAuthService
    {
        string[] DeniedPins { get; }
        bool IsLoggedIn { get; }
        string Username { get; }
        string AccessToken { get; }
        string RefreshToken { get; }
        string Scope { get; }
        string Token_Type { get; }
        string Expires_In { get; }
        string Error { get; }
        string Surname { get; }
        string Initial { get; }
        string PolicyNumber { get; }
        string Postcode { get; }
        int PinAttempts { get; }
        bool UseFingerprint { get; set; }
        bool IsInactiveUser { get; set; }

        void Init();

        Task<bool> DeleteServerAndClientData();

        void DoFingerprintLogin();

        Task SetPinAsync(string pin);

        Task<object> GetTokensOnLogin(string username, string password);

        bool ValidatePin(string pin);

        Task<bool> RefreshAccessToken();

        Task<bool> GetUserDataFromAPI(string AccessToken);

        Task<AuthResponse> TryLinkAccountAsync(string surname, string initial, string policyNumber, string postcode);

        Task<bool> GetTokenAsync();

    }
}
