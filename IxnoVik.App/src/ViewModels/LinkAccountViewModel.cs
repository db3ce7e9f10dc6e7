/*
 * Drives the account-linking form. Each field setter validates its value as it is assigned,
 * setting an error text and a validity flag, and each flag setter recolours that field's border.
 * OnPropertyChanged watches the four flags and turns ShowLink on only when all of them are true.
 * Postcode is the exception: it is validated only when ValidatePostcode is called. OnNext sends
 * the details to the auth service and, on success, moves to PIN creation with the constructor's
 * TaskCompletionSource; OnSkip completes that source with false instead.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class LinkAccountViewModel : ViewModelBase
    {
        public bool ShowError { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsBusy { get => GetValue<bool>(); set => SetValue(value); }

        public string Error { get => GetValue<string>(); set => SetValue(value); }

        public string Surname
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                // An empty value gets the missing-surname error. Otherwise the pattern allows 2 to
                // 128 characters made of ASCII letters, hyphen, straight or curly apostrophe and
                // whitespace. So "O’Neil" passes, "J" fails on length and "Smith2" fails on the
                // digit.
                if (string.IsNullOrEmpty(value))
                {
                    SurnameValidationError = LinkAccountResources.NoSurnameError;
                    IsSurnameValid = false;

                    return;
                }

                // A new Regex is built on every assignment.
                var regex = new Regex(SurnameRegEx);

                if (!regex.IsMatch(value))
                {
                    SurnameValidationError = LinkAccountResources.InvalidSurnameError;
                    IsSurnameValid = false;

                    return;
                }

                SurnameValidationError = null;
                IsSurnameValid = true;
            }
        }

        public string Initial
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                if (string.IsNullOrEmpty(value))
                {
                    InitialValidationError = LinkAccountResources.NoInitialError;
                    IsInitialValid = false;

                    return;
                }

                // The initial is one capital letter.
                var regex = new Regex(InitialRegEx);

                if (!regex.IsMatch(value))
                {
                    InitialValidationError = LinkAccountResources.InvalidInitialError;
                    IsInitialValid = false;

                    return;
                }

                InitialValidationError = null;
                IsInitialValid = true;
            }
        }

        public string PolicyNumber
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);

                // Only the length is checked: the trimmed value needs at least 2 characters, so "
                // A " fails while "AB" passes. The trimmed form is not stored.
                if (string.IsNullOrEmpty(value) || value.Trim().Length < 2)
                {
                    PolicyNumberValidationError = LinkAccountResources.NoPolicyNumberError;
                    IsPolicyNumberValid = false;

                    return;
                }

                PolicyNumberValidationError = null;
                IsPolicyNumberValid = true;
            }
        }

        public string Postcode
        {
            get => GetValue<string>();
            // Assigning a postcode does not validate it; its error and border change only when
            // ValidatePostcode runs.
            set => SetValue(value);
        }

        public bool ShowLink { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsSurnameValid
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                // The flag picks the border colour; until a field is first validated, its border
                // keeps the DefaultColor set in the constructor.
                SurnameBorderColor = value ? ValidColor : ErrorColor;
            }
        }

        public bool IsInitialValid
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                InitialBorderColor = value ? ValidColor : ErrorColor;
            }
        }

        public bool IsPolicyNumberValid
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                PolicyNumberBorderColor = value ? ValidColor : ErrorColor;
            }
        }

        public bool IsPostcodeValid
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                PostcodeBorderColor = value ? ValidColor : ErrorColor;
            }
        }

        public string SurnameValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string InitialValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string PolicyNumberValidationError { get => GetValue<string>(); set => SetValue(value); }

        public string PostcodeValidationError { get => GetValue<string>(); set => SetValue(value); }

        public Color SurnameBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color InitialBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color PolicyNumberBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        public Color PostcodeBorderColor { get => GetValue<Color>(); set => SetValue(value); }

        private readonly INavigation _navigation;
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly TaskCompletionSource<bool> _completionSource;
        private readonly DisplayConfirm _confirm;

        public LinkAccountViewModel(INavigation navigation, TaskCompletionSource<bool> completionSource, DisplayConfirm confirm)
        {
            // The validity flags start false, so ShowLink stays false until all four fields have
            // passed validation at least once.
            ShowLink = false;
            _completionSource = completionSource;
            _navigation = navigation;
            InitialBorderColor = SurnameBorderColor = PolicyNumberBorderColor = PostcodeBorderColor = DefaultColor;
            _confirm = confirm;
        }

        public void ValidatePostcode()
        {
            // The trimmed postcode is written back before the check. The pattern is case-sensitive
            // and no options are passed, so lowercase input fails. It allows at most one optional
            // space before the final digit-and-two-letter part.
            Postcode = Postcode?.Trim();
            if (string.IsNullOrEmpty(Postcode))
            {
                PostcodeValidationError = LinkAccountResources.NoPostcodeError;
                IsPostcodeValid = false;

                return;
            }

            var regex = new Regex(PostcodeRegEx);

            if (!regex.IsMatch(Postcode))
            {
                PostcodeValidationError = LinkAccountResources.InvalidPostcodeError;
                IsPostcodeValid = false;

                return;
            }

            PostcodeValidationError = null;
            IsPostcodeValid = true;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // ShowLink is recomputed only when a validity flag changes, not when a raw field
            // changes; the base call runs first, so listeners see the flag before ShowLink.
            if( (e.PropertyName == "IsSurnameValid") ||
                (e.PropertyName == "IsInitialValid") ||
                (e.PropertyName == "IsPolicyNumberValid") ||
                (e.PropertyName == "IsPostcodeValid") )
            {
                ShowLink = IsSurnameValid && IsInitialValid && IsPolicyNumberValid && IsPostcodeValid;
            }
        }

        public ICommand Next => new Command(OnNext);

        public ICommand Skip => new Command(OnSkip);

        private async void OnNext()
        {
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Link Account", "Next");
            bool callIxnoVik = false;
            try
            {
                // Only emptiness is checked here, not the validity flags, so the request can be
                // sent even when ShowLink is false.
                if (string.IsNullOrEmpty(Surname) ||
                    string.IsNullOrEmpty(Initial) ||
                    string.IsNullOrEmpty(PolicyNumber) ||
                    string.IsNullOrEmpty(Postcode))
                {
                    Error = LinkAccountResources.CompleteAllFieldsError;
                    ShowError = true;

                    return;
                }

                IsBusy = true;

                // A curly apostrophe is replaced with a straight one before sending. Assigning
                // through the setter runs surname validation again, and the straight form still
                // matches the pattern.
                Surname = Surname.Replace('’', '\'');

                var verification = await _auth.TryLinkAccountAsync(Surname, Initial, PolicyNumber, Postcode);

                // "001" means the account was linked. Every other code, including unknown ones,
                // sets an error and asks whether to call; the answer is kept for the finally
                // block.
                switch (verification.Code)
                {
                    case "001":
                        AnalyticsHelper.LogEvent("login", new Dictionary<string, string> { { "method", "link account" } });
                        Error = null;
                        // The PIN page starts in Create mode with the same completion source, so
                        // the PIN flow reports the final outcome. The page at the bottom of the
                        // navigation stack is then removed. The return skips ShowError, but the
                        // finally block still clears IsBusy.
                        await _navigation.PushAsync(new PinPage(PinViewModel.EntryMode.Create, _completionSource), false);
                        _navigation.RemovePage(_navigation.NavigationStack[0]);
                        return;
                    case "002":
                        Error = LinkAccountResources.NoActivePoliciesError;
                        callIxnoVik = await _confirm(LinkAccountResources.AlertTitle, LinkAccountResources.NoActivePoliciesAlert, LinkAccountResources.CallIxnovik, LinkAccountResources.Cancel);
                        break;
                    case "003":
                        Error = LinkAccountResources.PolicyCancelledError;
                        callIxnoVik = await _confirm(LinkAccountResources.AlertTitle, LinkAccountResources.NoUserAlert, LinkAccountResources.CallIxnovik, LinkAccountResources.Cancel);
                        break;
                    case "004":
                        Error = LinkAccountResources.InvalidCredentialsError;
                        callIxnoVik = await _confirm(LinkAccountResources.AlertTitle, LinkAccountResources.NoUserAlert, LinkAccountResources.CallIxnovik, LinkAccountResources.Cancel);
                        break;
                    default:
                        Error = LinkAccountResources.UnknownResponseError;
                        callIxnoVik = await _confirm(LinkAccountResources.AlertTitle, LinkAccountResources.TechnicalErrorMessage, LinkAccountResources.CallIxnovik, LinkAccountResources.Cancel);
                        ShowError = true;
                        break;
                }

                // Reached for every code except "001"; the default case has already set it.
                ShowError = true;
            }
            catch (Exception)
            {
                // Any exception from the service call or from navigation shows the technical-error
                // confirmation.
                Error = LinkAccountResources.UnknownResponseError;
                callIxnoVik = await _confirm(LinkAccountResources.AlertTitle, LinkAccountResources.TechnicalErrorMessage, LinkAccountResources.CallIxnovik, LinkAccountResources.Cancel);
                ShowError = true;
            }
            finally
            {
                // Runs on every exit, including the early return and success. It clears the busy
                // flag and then dials only if the user accepted the offer to call.
                IsBusy = false;
                if(callIxnoVik)
                {
                    CallHelper.CallUs("01632960000");
                }
            }
        }

        private void OnSkip()
        {
            // Completes the waiting caller with false to mean the user skipped; a source already
            // completed stays as it is.
            _completionSource.TrySetResult(false);
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Link account Skip Step", "Skip Step");
        }

        private const string PostcodeRegEx = "^(GIR ?0AA|[A-PR-UWYZ]([0-9]{1,2}|([A-HK-Y][0-9]([0-9ABEHMNPRV-Y])?)|[0-9][A-HJKPS-UW]) ?[0-9][ABD-HJLNP-UW-Z]{2})$";
        private const string SurnameRegEx = @"^[a-zA-Z\-\'\u2019\s]{2,128}$";
        private const string InitialRegEx = "^[A-Z]$";
        /// <summary>
        /// These colours are resolved once, when the class is first used. Application.Current must
        /// exist and hold all three resource keys, or the lookup or cast throws during type
        /// initialisation.
        /// </summary>
        private static readonly Color ValidColor = (Color)Application.Current.Resources["ValidationValidColour"];
        private static readonly Color ErrorColor = (Color)Application.Current.Resources["ValidationErrorColour"];
        private static readonly Color DefaultColor = (Color)Application.Current.Resources["ValidationDefaultColour"];
    }
}
