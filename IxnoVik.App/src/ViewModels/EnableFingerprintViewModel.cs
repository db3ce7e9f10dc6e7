/*
 * An onboarding step that offers biometric sign-in. Both commands end in OnContinue. It logs which
 * choice was made, judged by _auth.UseFingerprint, and then pushes GetStartedPage. The same
 * completion source and navigation are handed on to that page.
 */
using IxnoVik.App.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using IAuthService = IxnoVik.App.Helpers.IAuthService;
using AnalyticsHelper = IxnoVik.App.Helpers.AnalyticsHelper;
using System.Threading.Tasks;

namespace IxnoVik.App.ViewModels
{
    public class EnableFingerprintViewModel
    {
        private readonly INavigation _navigation;
        private readonly TaskCompletionSource<bool> _completionSource;

        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();

        public ICommand EnableFingerprint => new Command(OnEnableFingerprint);

        public ICommand Continue => new Command(OnContinue);

        public EnableFingerprintViewModel(INavigation navigation, TaskCompletionSource<bool> completionSource)
        {
            _navigation = navigation;
            _completionSource = completionSource;
        }

        private void OnEnableFingerprint()
        {
            // The flag is set before OnContinue so that its analytics branch logs the enable
            // event.
            _auth.UseFingerprint = true;
            OnContinue();
        }

        private async void OnContinue()
        {
            // Skipping reads the setting as it stands, so a value that is already true is logged
            // as an enable.
            if (_auth.UseFingerprint)
            {
                AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Enable FaceID or Touch ID", "Enable FaceID or Touch ID");
            }
            else
            {
                AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Skip Step - Enable FaceID/TocuhID", "Skip Step");
            }
            await _navigation.PushAsync(new GetStartedPage(_completionSource, _navigation));
        }
    }
}
