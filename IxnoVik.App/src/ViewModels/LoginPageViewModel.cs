/*
 * Backs the sign-in page. The view calls ValidateUsername and ValidatePassword to trim and check
 * the entries, then calls OnSubmit to request tokens through the auth service. A successful login
 * replaces this page with a PIN-creation page that receives the same TaskCompletionSource, so
 * whoever awaits that source learns the outcome later; Skip instead completes it with false. The
 * account commands ask before opening web pages in the system browser, and the help commands post
 * a "Uri" message. All alerts and confirmations go through the injected delegates.
 */
using IxnoVik.App.Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxnoVik.App.Views;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using Plugin.Messaging;

namespace IxnoVik.App.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        private const string EmailRegEx = "^[a-zA-Z0-9.!#$%&'*+/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$";

        /// <summary>
        /// Static, so it is resolved once from the DependencyService when the type is first used
        /// and is shared by every instance; it supplies the URLs opened by the browser commands.
        /// </summary>
        private static readonly IWebAddressService _WebAddressService = DependencyService.Get<IWebAddressService>();
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly INavigation _navigation;
        private readonly DisplayAlert _alert;
        private readonly DisplayConfirm _confirm;
        /// <summary>
        /// Supplied by the caller that awaits the login flow; it is handed on to PinPage after a
        /// login and completed with false by Skip.
        /// </summary>
        private readonly TaskCompletionSource<bool> _completionSource;

        private int ClickedOnSkipCount = 0;

        #region Bindables

        /// <summary>
        /// Set true by the constructor; nothing else in this class changes it.
        /// </summary>
        public bool ShowLoginButton
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Raised before the token request in OnSubmit and lowered before any alert or confirmation
        /// is shown, on both the normal and the exception path.
        /// </summary>
        public bool ShowActivitySpinner
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public string Username
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Written false at the start of ValidateUsername and true only when both checks pass, so a
        /// failed check leaves it false.
        /// </summary>
        public bool IsUsernameValid
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public string UsernameValidationError
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Password
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool IsPasswordValid
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsInfoTooltipVisible
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Each read of a command property builds a new Command, so the binding gets a fresh
        /// instance every time it queries.
        /// </summary>
        public ICommand ForgotUsername
        {
            get { return new Command(OnForgotUsername); }
        }

        public ICommand ForgotPassword
        {
            get { return new Command(OnForgotPassword); }
        }        

        public ICommand FastTrack
        {
            get { return new Command(OnFastTrack); }
        }

        public ICommand Register
        {
            get { return new Command(OnRegister); }
        }

        public ICommand Skip
        {
            get { return new Command(OnSkip); }
        }

        /// <summary>
        /// The two tooltip commands only set IsInfoTooltipVisible to true or false.
        /// </summary>
        public ICommand ShowInfoTooltip
        {
            get
            {
                return new Command(() =>
                {
                    IsInfoTooltipVisible = true;
                });
            }
        }

        public ICommand HideInfoTooltip
        {
            get
            {
                return new Command(() =>
                {
                    IsInfoTooltipVisible = false;
                });
            }
        }
        #endregion

        public ICommand FAQs
        {
            get { return new Command(OnViewFaqs); }
        }

        public ICommand ContactUs
        {
            get { return new Command(OnContactUs); }
        }

        /// <summary>
        /// Only stores the injected collaborators and shows the login button; no validation or
        /// network call happens until the view calls the methods below.
        /// </summary>
        public LoginPageViewModel(INavigation navigation, TaskCompletionSource<bool> completionSource, DisplayAlert alert, DisplayConfirm confirm)
        {
            _completionSource = completionSource;
            _navigation = navigation;
            _alert = alert;
            _confirm = confirm;

            ShowLoginButton = true;
        }

        /// <summary>
        /// Trims the entry and writes it back through Username, then checks for emptiness before
        /// the pattern, so blank or whitespace-only input gets the "not specified" alert rather
        /// than the format one. A null entry stays null after ?.Trim() and is caught by
        /// IsNullOrEmpty.
        /// </summary>
        public async void ValidateUsername()
        {
            IsUsernameValid = false;
            Username = Username?.Trim();

            if (string.IsNullOrEmpty(Username))
            {
                await _alert(null, "Username not specified", "OK");
                return;
            }

            if (!new Regex(EmailRegEx).IsMatch(Username))
            {
                await _alert(null, "Incorrect username format", "OK");
                return;
            }

            IsUsernameValid = true;
        }

        /// <summary>
        /// Same shape as ValidateUsername but with no format rule: any text that is non-empty after
        /// trimming passes, so " x " becomes "x" and is accepted.
        /// </summary>
        public async void ValidatePassword()
        {
            IsPasswordValid = false;
            Password = Password?.Trim();

            if (string.IsNullOrEmpty(Password))
            {
                await _alert(null, "Password not specified", "OK");
                return;
            }

            IsPasswordValid = true;
        }

        /// <summary>
        /// Reads Username and Password as they stand and does not call the validators itself. One
        /// of three paths follows: an access token leads to PIN creation, an invalid_grant error
        /// shows a credentials alert, and anything else, including a thrown exception, offers to
        /// place a phone call.
        /// </summary>
        public async void OnSubmit()
        {
            // Set only by the technical-error confirmations; it stays false on success, because
            // that path returns early, and on bad credentials.
            bool callIxnoVik = false;

            try
            {
                ShowActivitySpinner = true;

                await _auth.GetTokensOnLogin(Username, Password);

                ShowActivitySpinner = false;

                // Success is judged by AccessToken being non-null after the call, and Error is
                // checked only when no token came back. invalid_grant is the OAuth 2.0 error code
                // for rejected credentials, so only that code maps to the username-or-password
                // message.
                if (_auth.AccessToken != null)
                {
                    // The PIN page is pushed without animation before the first page of the stack
                    // is removed, so the stack is never empty and Back cannot return to this page.
                    await _navigation.PushAsync(new PinPage(PinViewModel.EntryMode.Create, _completionSource), false);
                    _navigation.RemovePage(_navigation.NavigationStack[0]);

                    return;
                }
                else if (_auth.Error == "invalid_grant")
                    await _alert(null, "Invalid username or password", "OK");
                else
                    callIxnoVik = await _confirm(LoginPageResources.AlertTitle,
                        LoginPageResources.TechnicalErrorMessage,
                        LoginPageResources.CallIxnovik,
                        LoginPageResources.Cancel);
            }
            catch (Exception)
            {
                // The spinner must be cleared here as well, because an exception from
                // GetTokensOnLogin skips the line that hides it on the normal path.
                ShowActivitySpinner = false;

                callIxnoVik = await _confirm(LoginPageResources.AlertTitle,
                    LoginPageResources.TechnicalErrorMessage,
                    LoginPageResources.CallIxnovik,
                    LoginPageResources.Cancel);
            }

            if(callIxnoVik)
            {
                // Reached from either technical-error branch, and only when the user accepts the
                // confirmation.
                CrossMessaging.Current.PhoneDialer.MakePhoneCall("01632960000", "01632960000");
            }
        }

        /// <summary>
        /// The four browser commands share one pattern: ask first, return quietly on cancel, then
        /// open a URL from the web address service with the system launcher. A malformed URL or a
        /// launcher failure lands in the catch and produces an alert that names the action.
        /// </summary>
        private async void OnForgotPassword()
        {
            try
            {
                bool open = await _confirm(null,
                    LoginPageResources.OpenBrowserMessage,
                    LoginPageResources.OpenBrowserAccept,
                    LoginPageResources.OpenBrowserCancel);

                if (!open)
                    return;

                await Launcher.OpenAsync(new Uri(_WebAddressService.ForgotPassword));
            }
            catch (Exception)
            {
                await _alert(null, "Failed to execute 'Forgot Password'", "OK");
            }
        }

        private async void OnFastTrack()
        {
            try
            {
                bool open = await _confirm(null,
                    LoginPageResources.OpenBrowserMessage,
                    LoginPageResources.OpenBrowserAccept,
                    LoginPageResources.OpenBrowserCancel);

                if (!open)
                    return;

                await Launcher.OpenAsync(new Uri(_WebAddressService.FastTrack));
            }
            catch (Exception)
            {
                await _alert(null, "Failed to execute 'Fast Track'", "OK");
            }
        }       

        private async void OnForgotUsername()
        {
            try
            {
                bool open = await _confirm(null,
                    LoginPageResources.OpenBrowserMessage,
                    LoginPageResources.OpenBrowserAccept,
                    LoginPageResources.OpenBrowserCancel);

                if (!open)
                    return;

                await Launcher.OpenAsync(new Uri(_WebAddressService.ForgotUsername));
            }
            catch (Exception)
            {
                await _alert(null, "Failed to execute 'Forgot Username'", "OK");
            }
        }

        /// <summary>
        /// Same flow as the other browser commands, using the Register address.
        /// </summary>
        private async void OnRegister()
        {
            try
            {
                bool open = await _confirm(null,
                    LoginPageResources.OpenBrowserMessage,
                    LoginPageResources.OpenBrowserAccept,
                    LoginPageResources.OpenBrowserCancel);

                if (!open)
                    return;

                await Launcher.OpenAsync(new Uri(_WebAddressService.Register));
            }
            catch (Exception)
            {
                await _alert(null, "Failed to execute 'Register Here'", "OK");
            }
        }

        /// <summary>
        /// Only a count of exactly 1 acts. The count goes back to 0 once the source is set, or
        /// setting it throws, ready for the next tap.
        /// </summary>
        private async void OnSkip()
        {
            ClickedOnSkipCount++;
            if (ClickedOnSkipCount == 1)
            {
                try
                {
                    // A source that already has a result, for example after a repeat Skip, is
                    // left as it is.
                    _completionSource.TrySetResult(false);

                    ClickedOnSkipCount = 0;
                }
                catch (Exception)
                {
                    await _alert(null, "Failed to close login page", "OK");
                    ClickedOnSkipCount = 0;
                }
            }           
        }

        private void OnContactUs()
        {
            // The message goes out only while at most one modal page is open, so a tap from a
            // deeper modal does nothing; subscribers to "Uri" on Application.Current receive
            // "contact-us".
            if (_navigation.ModalStack.Count <= 1)
            {
                MessagingCenter.Send(Application.Current, "Uri", "contact-us");
            }
        }

        private void OnViewFaqs()
        {
            // Same guard as OnContactUs, but sends "faq".
            if (_navigation.ModalStack.Count <= 1)
            {
                MessagingCenter.Send(Application.Current, "Uri", "faq");
            }
        }
    }
}
