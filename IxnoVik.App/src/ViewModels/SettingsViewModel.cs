/*
 * Backs the settings screen, whose items follow the login state. The constructor reads once
 * whether the device offers biometrics. Refresh then copies the login state into the bindable
 * IsLoggedIn and IsLoggedOut pair and tells the view to re-read UseFingerprint, which reads and
 * writes straight through to the auth service. A "CredentialsUpdated" message from AuthService
 * runs Refresh again, so login changes made elsewhere reach this screen. The commands either push
 * the PIN page modally and wait for it, ask before opening a change address in the browser, or
 * push the tutorial. All alerts and questions go through the delegates the page passes in.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    /// <summary>
    /// Settings tab: log in when logged out; change PIN, fingerprint and web credentials when
    /// logged in; the app tutorial always. The items follow login state.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IWebAddressService _webAddressService = DependencyService.Get<IWebAddressService>();
        private readonly INavigation _navigation;
        private readonly DisplayAlert _alert;
        private readonly DisplayConfirm _confirm;

        public SettingsViewModel(INavigation navigation, DisplayAlert alert, DisplayConfirm confirm)
        {
            _navigation = navigation;
            _alert = alert;
            _confirm = confirm;
            // Read only here, and the property has no setter, so a change in device biometrics
            // after the page is built is not reflected.
            IsBiometricEnabled = DependencyService.Get<IBiometricAuthenticateService>().IsBiometricEnabled();
            Refresh();
            // The handler ignores the sending AuthService and just runs Refresh again.
            MessagingCenter.Subscribe<AuthService>(this, "CredentialsUpdated", sender => Refresh());
        }

        public bool IsLoggedIn { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsLoggedOut { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsBiometricEnabled { get; }

        public bool UseFingerprint { get => _auth.UseFingerprint; set => _auth.UseFingerprint = value; }

        public ICommand Login => new Command(OnLogin);

        public ICommand ChangePin => new Command(OnChangePin);

        public ICommand ChangeUsername => new Command(OnChangeUsername);

        public ICommand ChangePassword => new Command(OnChangePassword);

        public ICommand Tutorial => new Command(OnTutorial);

        /// <summary>
        /// Re-reads login state and the fingerprint choice.
        /// </summary>
        public void Refresh()
        {
            IsLoggedIn = _auth.IsLoggedIn;
            IsLoggedOut = !IsLoggedIn;
            // UseFingerprint is not kept in the base dictionary, so its change has to be announced
            // by hand for bindings to read the auth service again.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(UseFingerprint)));
        }

        private void OnLogin()
        {
            LoginPage.TryLoginAccount(_navigation);
        }

        private async void OnChangePin()
        {
            var source = new TaskCompletionSource<bool>();
            await _navigation.PushModalAsync(new NavigationPage(new PinPage(PinViewModel.EntryMode.Update, source)));
            // Waits until the PIN page completes the source; only then is the modal popped and the
            // confirmation alert shown.
            await source.Task;
            await _navigation.PopModalAsync();
            await _alert(null, "Your PIN has been changed", "OK");
        }

        private void OnChangeUsername()
        {
            OpenBrowser(_webAddressService.ChangeUsername);
        }

        private void OnChangePassword()
        {
            OpenBrowser(_webAddressService.ChangePassword);
        }

        private async void OpenBrowser(string address)
        {
            try
            {
                if (!await _confirm(null, LoginPageResources.OpenBrowserMessage, LoginPageResources.OpenBrowserAccept, LoginPageResources.OpenBrowserCancel))
                    return;

                // This sits inside the try, so a null or malformed address (which makes the Uri
                // constructor throw) and a failed launch both end in the alert below.
                await Launcher.OpenAsync(new Uri(address));
            }
            catch (Exception)
            {
                await _alert(null, "Failed to open the browser", "OK");
            }
        }

        private async void OnTutorial()
        {
            await _navigation.PushAsync(new TutorialPage());
        }
    }
}
