/*
 * Loads, validates and saves the user's contact details for an edit page. Construction starts
 * OnRefresh, which fetches the details and assigns them on the main thread through the property
 * setters. Each setter revalidates its value and sets the matching Is...Valid flag, and that flag
 * in turn picks the field's border colour. OnSave sends nothing unless the email is valid and
 * every non-empty phone number is valid. It then saves, reloads the policies, fills the display
 * strings and starts a review timer that Cancel stops. IsBusy and DidError report the progress of
 * both the load and the save to the view.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Models;
using Plugin.Connectivity;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class ContactDetailsViewModel : ViewModelBase
    {
        private const string EmailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
        /// <summary>
        /// A leading 0 followed by 9 to 15 digits, so 10 to 16 digits in all, with no spaces or +;
        /// "01632960000" (11 digits) matches, "+441632960000" does not.
        /// </summary>
        private const string PhoneRegEx = @"^0(\d){9,15}$";

        /// <summary>
        /// These colours are read once, when the class is first used, so Application.Current and
        /// these resource keys must already exist at that point.
        /// </summary>
        private static readonly Color ValidColor = (Color)Application.Current.Resources["ValidationValidColour"];
        private static readonly Color ErrorColor = (Color)Application.Current.Resources["ValidationErrorColour"];
        private static readonly Color DefaultColor = (Color)Application.Current.Resources["ValidationDefaultColour"];

        /// <summary>
        /// Set by a successful save and stopped by Cancel.
        /// </summary>
        private Timer _reviewsTimer;

        private readonly IAccountServices _account = DependencyService.Get<IAccountServices>();
        private readonly IReviews _reviews = DependencyService.Get<IReviews>();
        private readonly IWebAddressService _WebAddressService = DependencyService.Get<IWebAddressService>();

        public ContactDetailsViewModel()
        {
            // The fetch completes later on the main thread, so the default colours set below are
            // normally in place before the loaded values apply their valid or error colours; when
            // offline, the defaults stay.
            OnRefresh();

            EmailBorderColor = HomeNumberBorderColor = WorkNumberBorderColor = MobileNumberBorderColor = DefaultColor;
        }

        public bool IsBusy { get => GetValue<bool>(); set => SetValue(value); }

        /// <summary>
        /// Unlike the phone numbers, an empty email counts as invalid, because an email is
        /// required.
        /// </summary>
        public string Email
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                if (string.IsNullOrEmpty(value))
                {
                    IsEmailValid = false;
                    EmailValidationError = ContactDetailsResources.NoEmailError;
                }
                else if (new Regex(EmailRegex).IsMatch(value))
                {
                    IsEmailValid = true;
                    EmailValidationError = null;
                }
                else
                {
                    IsEmailValid = false;
                    EmailValidationError = ContactDetailsResources.InvalidEmailError;
                }
            }
        }

        /// <summary>
        /// The number is optional, so an empty value counts as valid; the SMS opt-in is shown only
        /// while some mobile number is entered.
        /// </summary>
        public string MobileNumber
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                if (string.IsNullOrEmpty(value))
                {
                    IsMobileNumberValid = true;
                    MobileNumberValidationError = null;
                    ShowReceiveSmsCommunication = false;
                }
                else
                {
                    ShowReceiveSmsCommunication = true;
                    if (new Regex(PhoneRegEx).IsMatch(value))
                    {
                        IsMobileNumberValid = true;
                        MobileNumberValidationError = null;
                    }
                    else
                    {
                        IsMobileNumberValid = false;
                        MobileNumberValidationError = ContactDetailsResources.InvalidMobileNumberError;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same rules as WorkNumber: it is optional, and a non-empty value must match
        /// PhoneRegEx.
        /// </summary>
        public string HomeNumber
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                if (string.IsNullOrEmpty(value))
                {
                    IsHomeNumberValid = true;
                    HomeNumberValidationError = null;
                }
                else if (new Regex(PhoneRegEx).IsMatch(value))
                {
                    IsHomeNumberValid = true;
                    HomeNumberValidationError = null;
                }
                else
                {
                    IsHomeNumberValid = false;
                    HomeNumberValidationError = ContactDetailsResources.InvalidHomeNumberError;
                }
            }
        }

        public string WorkNumber
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                if (string.IsNullOrEmpty(value))
                {
                    IsWorkNumberValid = true;
                    WorkNumberValidationError = null;
                }
                else if (new Regex(PhoneRegEx).IsMatch(value))
                {
                    IsWorkNumberValid = true;
                    WorkNumberValidationError = null;
                }
                else
                {
                    IsWorkNumberValid = false;
                    WorkNumberValidationError = ContactDetailsResources.InvalidWorkNumberError;
                }
            }
        }

        /// <summary>
        /// Every change logs a change_policy event, including the assignment OnRefresh makes when
        /// loading.
        /// </summary>
        public bool ReceiveEmailCommunication
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                AnalyticsHelper.LogEvent("change_policy", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "action", "Update Email or Mobilie" }
                });
            }
        }

        public bool ReceiveSmsCommunication
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool ShowReceiveSmsCommunication { get => GetValue<bool>(); set => SetValue(value); }

        public string Policies { get => GetValue<string>(); set => SetValue(value); }

        public string MobileNumberDisplay { get => GetValue<string>(); set => SetValue(value); }

        public string HomeNumberDisplay { get => GetValue<string>(); set => SetValue(value); }

        public string WorkNumberDisplay { get => GetValue<string>(); set => SetValue(value); }

        /// <summary>
        /// Each validity flag also sets its field's border colour, so DefaultColor shows only until
        /// a field is first validated.
        /// </summary>
        public bool IsEmailValid { get => GetValue<bool>(); set { EmailBorderColor = value ? ValidColor : ErrorColor; SetValue(value); } }

        public bool IsHomeNumberValid { get => GetValue<bool>(); set { HomeNumberBorderColor = value ? ValidColor : ErrorColor; SetValue(value); } }

        public bool IsMobileNumberValid { get => GetValue<bool>(); set { MobileNumberBorderColor = value ? ValidColor : ErrorColor; SetValue(value); } }

        public bool IsWorkNumberValid { get => GetValue<bool>(); set { WorkNumberBorderColor = value ? ValidColor : ErrorColor; SetValue(value); } }

        public bool IsTooltipVisible { get => GetValue<bool>(); set => SetValue(value); }

        public string EmailValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string HomeNumberValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string MobileNumberValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string WorkNumberValidationError { get => GetValue<string>(); set => SetValue(value); }

        public Color EmailBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color HomeNumberBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color MobileNumberBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color WorkNumberBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public UpdateContactDetailsValidationResults Response
        {
            get => GetValue<UpdateContactDetailsValidationResults>();
            set => SetValue(value);
        }

        public bool IsSuccess { get => GetValue<bool>(); set => SetValue(value); }

        public bool NoConnectivity { get => GetValue<bool>(); set => SetValue(value); }

        public bool DidError { get => GetValue<bool>(); set => SetValue(value); }

        /// <summary>
        /// Each read of a command property builds a new Command around the handler.
        /// </summary>
        public ICommand Save => new Command(OnSave);

        public ICommand ContactUs => new Command(OnContactUs);

        public ICommand Refresh => new Command(OnRefresh);

        public ICommand ViewMyIxnoVik => new Command(OnViewMyIxnoVik);

        public ICommand ViewPrivacyPolicy => new Command(OnViewPrivacyPolicy);

        public ICommand ShowTooltip => new Command(() => IsTooltipVisible = true);

        public ICommand HideTooltip => new Command(() => IsTooltipVisible = false);

        /// <summary>
        /// Stops a pending review timer, if a save started one.
        /// </summary>
        public void Cancel()
        {
            _reviewsTimer?.Cancel();
        }

        /// <summary>
        /// The checks mirror the setters: the email must be valid, and each phone number is checked
        /// only when it is non-empty; failing any check returns silently.
        /// </summary>
        private async void OnSave()
        {
            if (!IsEmailValid)
            {
                return;
            }

            if (!string.IsNullOrEmpty(MobileNumber) && !IsMobileNumberValid)
            {
                return;
            }

            if (!string.IsNullOrEmpty(WorkNumber) && !IsWorkNumberValid)
            {
                return;
            }

            if (!string.IsNullOrEmpty(HomeNumber) && !IsHomeNumberValid)
            {
                return;
            }

            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Confirm", "Confirm");
            IsBusy = true;
            DidError = false;

            try
            {
                // Response exposes the service's validation results to the view.
                Response = await _account.SaveContactDetailsAsync(new ContactDetails
                {
                    Email = Email,
                    HomeNumber = HomeNumber,
                    MobileNumber = MobileNumber,
                    ReceiveEmailCommunication = ReceiveEmailCommunication,
                    ReceiveSmsCommunication = ReceiveSmsCommunication,
                    WorkNumber = WorkNumber
                });

                // The details are fetched again after saving to refresh the Policies text, joined
                // one policy per line.
                var contactDetails = await _account.GetContactDetailsAsync();
                Policies = string.Join("\n", contactDetails.Policies);

                // An empty number is shown as "Not supplied" rather than blank.
                HomeNumberDisplay = string.IsNullOrEmpty(HomeNumber) ? "Not supplied" : HomeNumber;
                MobileNumberDisplay = string.IsNullOrEmpty(MobileNumber) ? "Not supplied" : MobileNumber;
                WorkNumberDisplay = string.IsNullOrEmpty(WorkNumber) ? "Not supplied" : WorkNumber;

                AnalyticsHelper.LogEvent("contact_details_updated");
                IsSuccess = true;
                // Starts a Timer that is given _reviews.RequestReview; Cancel stops it.
                _reviewsTimer = new Timer(_reviews.RequestReview, 5, "review");
            }
            catch
            {
                // A failure in either the save or the reload sets DidError and leaves IsSuccess as
                // it was.
                DidError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnContactUs()
        {
            MessagingCenter.Send(Application.Current, "Uri", "contact-us");
        }

        /// <summary>
        /// When offline, NoConnectivity is set and the fields keep their current values.
        /// ContinueWith may run off the UI thread, so the results are applied inside
        /// BeginInvokeOnMainThread. A faulted or cancelled fetch sets DidError.
        /// </summary>
        private void OnRefresh()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                NoConnectivity = true;
                return;
            }

            IsBusy = true;
            NoConnectivity = false;
            DidError = false;
            _account.GetContactDetailsAsync().ContinueWith(t =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (t.IsCanceled || t.IsFaulted)
                    {
                        DidError = true;
                        IsBusy = false;
                        return;
                    }

                    // Assigning through the setters reruns validation and the SMS-option
                    // visibility for each loaded value.
                    Email = t.Result.Email;
                    MobileNumber = t.Result.MobileNumber;
                    HomeNumber = t.Result.HomeNumber;
                    WorkNumber = t.Result.WorkNumber;
                    ReceiveEmailCommunication = t.Result.ReceiveEmailCommunication;
                    ReceiveSmsCommunication = t.Result.ReceiveSmsCommunication;
                    IsBusy = false;
                });
            });
        }

        /// <summary>
        /// Opens the address from IWebAddressService in the system browser, through Launcher.
        /// </summary>
        private async void OnViewMyIxnoVik()
        {
            await Launcher.OpenAsync(new Uri(_WebAddressService.MyIxnoVik));
        }

        private async void OnViewPrivacyPolicy()
        {
            await Launcher.OpenAsync(new Uri(_WebAddressService.PrivacyPolicy));
        }
    }
}
