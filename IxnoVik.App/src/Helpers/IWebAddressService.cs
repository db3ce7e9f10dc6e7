/*
 * Contract for the absolute web links the app opens. LogClaim is a format template with four
 * placeholders, which ContentService.GetClaims fills with URL-encoded customer details.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
	public interface IWebAddressService
    {
        string HomePage { get; }
        string ChangeAddress { get; }
        string MyIxnoVik { get; }
        string PrivacyPolicy { get; }
        string Register { get; }
        string ForgotUsername { get; }
        string ForgotPassword { get; }
        string FastTrack { get; }
        string ChangeUsername { get; }
        string ChangePassword { get; }
        string Blog { get; }
        string Faqs { get; }
        string Survey { get; }
        string LogClaim { get; }
    }
}
