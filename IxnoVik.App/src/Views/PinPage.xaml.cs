/*
 * Shows a PIN screen whose logic lives in PinViewModel, which receives the page's navigation, the
 * entry mode, the caller's completion source and DisplayAlert. In Enter mode with fingerprint
 * enabled, the PIN controls are hidden and biometric authentication runs first. Success logs in,
 * records the analytics user and completes the source with true, while failure brings the controls
 * back.
 */
using System;
using System.Threading.Tasks;
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    public partial class PinPage : ContentPage
    {
        readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        public PinPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The caller awaits completionSource, and either this page or the view model resolves it.
        /// It should be resolved only once, because SetResult throws if the task is already
        /// complete.
        /// </summary>
        public PinPage(PinViewModel.EntryMode mode, TaskCompletionSource<bool> completionSource) : this()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // DisplayAlert is passed twice so that each argument binds to whichever DisplayAlert
            // overload matches that parameter's delegate type.
            var vm = new PinViewModel(Navigation,
                                      mode,
                                      completionSource,
                                      DisplayAlert,
                                      DisplayAlert);

            // if the pin fails, shake the controls
            vm.PinAttemptFailed += (sender, e) => Controls.Shake();

            BindingContext = vm;

            if (mode == PinViewModel.EntryMode.Enter && _auth.UseFingerprint)
            {
                //lock the screen... hide action buttons
                Controls.IsVisible = ForgotPin.IsVisible = false;
                AuthenticateByBiometric(completionSource);

            }
        }


        /// <summary>
        /// Returning false leaves the hardware back button to its default handling.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        void AuthenticateByBiometric(TaskCompletionSource<bool> completionSource)
        {
            //bug: forced to define the view visibility explicitly
            if (Device.RuntimePlatform == Device.Android)
            {
                viewAndroidFingerprint.IsVisible = true;
            }

            DependencyService.Get<IBiometricAuthenticateService>().AuthenticateUserIDWithTouchID(
                new Command<bool>(
                    (isAuthDone) =>
                    {
                        viewAndroidFingerprint.IsVisible = false;

                        if (isAuthDone)
                        {
                            _auth.DoFingerprintLogin();
                            // When no policy number is available, a fixed ID is used instead.
                            AnalyticsHelper.SetUserId(_auth?.PolicyNumber ?? "00000");

                            completionSource.SetResult(true);
                        }
                        else
                        {
                            // Showing the controls again lets the user fall back to PIN entry or
                            // ForgotPin.
                            Device.BeginInvokeOnMainThread(() => { Controls.IsVisible = ForgotPin.IsVisible = true; });
                        }
                    }));
        }


        private void OnPinAttemptFailed(object sender, EventArgs e)
        {
            this.Controls.Shake();
        }
    }
}
