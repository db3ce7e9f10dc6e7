/*
 * Drives a four-digit PIN keypad through several modes that share one completion source with the
 * login flow. Create and Update collect a first entry, then switch the same view model into
 * Confirm or UpdateConfirm for a second entry. A match stores the PIN and then either completes
 * the source or pushes the next setup page. Enter checks the PIN with the auth service, wipes data
 * once failures reach MaxAttempts, and completes with true on success. Digit keys fill four flags
 * in order, and the fourth triggers Complete, which acts according to the current Mode.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class PinViewModel : ViewModelBase
    {
        public event EventHandler PinAttemptFailed;

        /// <summary>
        /// Holds the first entry from CreateAsync until Confirm compares the second entry against
        /// it.
        /// </summary>
        private string _initialPin;
        /// <summary>
        /// Completed with true on success and with false when data is wiped; SetResult throws if
        /// the source already has a result.
        /// </summary>
        private TaskCompletionSource<bool> _completionSource;
        private readonly DisplayConfirm _confirm;
        private readonly DisplayAlert _alert;
        private readonly INavigation _navigation;
        /// <summary>
        /// Fixed at construction: it is true only when the view model starts in Update, and it
        /// stays true after Mode moves on to UpdateConfirm, which is how Confirm knows to finish
        /// directly.
        /// </summary>
        private readonly bool _isUpdate;

        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();

        /// <summary>
        /// A public field, so callers can change it; EnterAsync compares it for equality with the
        /// auth service's attempt count.
        /// </summary>
        public int MaxAttempts = 5;


        public PinViewModel(INavigation navigation, EntryMode mode, TaskCompletionSource<bool> completionSource, DisplayConfirm confirm = null, DisplayAlert alert = null)
        {
            Timer.Cancel("review");

            _navigation = navigation;
            Mode = mode;
            _completionSource = completionSource;
            _confirm = confirm;
            _alert = alert;

            switch (mode)
            {
                case EntryMode.Enter:
                    Title = PinResources.EnterTitle;
                    Description = PinResources.EnterDescription;
                    break;
                case EntryMode.Create:
                    Title = PinResources.CreateTitle;
                    Description = PinResources.CreateDescription;
                    break;
                case EntryMode.Update:
                    Title = PinResources.UpdateTitle;
                    Description = PinResources.UpdateDescription;
                    _isUpdate = true;
                    break;
                case EntryMode.UpdateConfirm:
                    Title = PinResources.UpdateTitle;
                    Description = PinResources.ConfirmUpdateDescription;
                    break;
                // Confirm gets no Title or Description here; CreateAsync sets both when it
                // switches into that mode.
                case EntryMode.Confirm:
                    break;
            }
        }
        #region Bindables

        public string Title
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool HasNo1
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool HasNo2
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool HasNo3
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool HasNo4
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public string Pin
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public EntryMode Mode
        {
            get { return GetValue<EntryMode>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Read from the auth service on each access rather than stored.
        /// </summary>
        public bool UseFingerprint
        {
            get { return _auth.UseFingerprint; }
        }

        /// <summary>
        /// True only in Enter mode, the one mode where a forgotten PIN leads to wiping data.
        /// </summary>
        public bool ShowForgotPin
        {
            get { return Mode == EntryMode.Enter; }
        }

        public ICommand KeyPress1
        {
            get { return new Command(OnKeyPress1); }
        }

        public ICommand KeyPress2
        {
            get { return new Command(OnKeyPress2); }
        }

        public ICommand KeyPress3
        {
            get { return new Command(OnKeyPress3); }
        }

        public ICommand KeyPress4
        {
            get { return new Command(OnKeyPress4); }
        }

        public ICommand KeyPress5
        {
            get { return new Command(OnKeyPress5); }
        }

        public ICommand KeyPress6
        {
            get { return new Command(OnKeyPress6); }
        }

        public ICommand KeyPress7
        {
            get { return new Command(OnKeyPress7); }
        }

        public ICommand KeyPress8
        {
            get { return new Command(OnKeyPress8); }
        }

        public ICommand KeyPress9
        {
            get { return new Command(OnKeyPress9); }
        }

        public ICommand KeyPress0
        {
            get { return new Command(OnKeyPress0); }
        }

        public ICommand Backspace
        {
            get { return new Command(OnBackspace); }
        }

        public ICommand ForgotPin
        {
            get { return new Command(OnForgotPin); }
        }


        #endregion

        #region Key Presses

        /// <summary>
        /// Each digit command forwards a one-character string to OnKeyPress.
        /// </summary>
        private void OnKeyPress1()
        {
            OnKeyPress("1");
        }

        private void OnKeyPress2()
        {
            OnKeyPress("2");
        }

        private void OnKeyPress3()
        {
            OnKeyPress("3");
        }

        private void OnKeyPress4()
        {
            OnKeyPress("4");
        }

        private void OnKeyPress5()
        {
            OnKeyPress("5");
        }

        private void OnKeyPress6()
        {
            OnKeyPress("6");
        }

        private void OnKeyPress7()
        {
            OnKeyPress("7");
        }

        private void OnKeyPress8()
        {
            OnKeyPress("8");
        }

        private void OnKeyPress9()
        {
            OnKeyPress("9");
        }

        private void OnKeyPress0()
        {
            OnKeyPress("0");
        }

        /// <summary>
        /// The four flags act as digit slots that fill in order. Filling the fourth slot triggers
        /// Complete, and further keys are ignored until Complete resets the pad.
        /// </summary>
        private async void OnKeyPress(string key)
        {
            if (HasNo4)
            {
                return;
            }

            Pin += key;

            if (!HasNo1)
            {
                HasNo1 = true;
            }
            else if (!HasNo2)
            {
                HasNo2 = true;
            }
            else if (!HasNo3)
            {
                HasNo3 = true;
            }
            else if (!HasNo4)
            {
                HasNo4 = true;
                await Complete();
            }
        }

        /// <summary>
        /// Clears the highest filled slot among the first three and trims Pin to match. For
        /// example, with three digits entered, "123" becomes "12" and HasNo3 goes false.
        /// </summary>
        private void OnBackspace()
        {
            if (HasNo3)
            {
                HasNo3 = false;
                Pin = Pin.Substring(0, 2);
                return;
            }
            if (HasNo2)
            {
                HasNo2 = false;
                Pin = Pin.Substring(0, 1);
                return;
            }
            if (HasNo1)
            {
                HasNo1 = false;
                Pin = string.Empty;
                return;
            }
        }

        /// <summary>
        /// Asks first; on acceptance it deletes server and client data, posts "home" on the "Uri"
        /// channel, then completes the source with false, the same outcome as running out of
        /// attempts.
        /// </summary>
        private async void OnForgotPin()
        {
            var confirm = await _confirm(PinResources.ForgotAlertTitle,
                PinResources.ForgotAlertMessage, PinResources.ForgotAlertAccept, PinResources.ForgotAlertCancel);

            if (!confirm) return;

            await _auth.DeleteServerAndClientData();

            MessagingCenter.Send(Application.Current, "Uri", "home");
            _completionSource.SetResult(false);
        }

        #endregion

        private async Task Complete()
        {
            // HasNo4 is already true during this pause, so OnKeyPress ignores any key pressed
            // while it lasts.
            await Task.Delay(195);

            // Uses the Mode at this moment; CreateAsync and Confirm change Mode, so the next
            // fourth digit takes a different branch.
            switch (Mode)
            {
                case EntryMode.Create:
                case EntryMode.Update:
                    await CreateAsync();
                    break;
                case EntryMode.UpdateConfirm:
                case EntryMode.Confirm:
                    await Confirm();
                    break;
                case EntryMode.Enter:
                    await EnterAsync();
                    break;
            }
        }

        private async Task Confirm()
        {
            // A mismatch resets the pad and restarts at Create whichever confirm mode was active,
            // and the next CreateAsync replaces _initialPin. _isUpdate is unaffected, so an update
            // that restarts this way still ends by completing the source with true.
            if (_initialPin != Pin)
            {
                Reset();
                Mode = EntryMode.Create;
                Title = PinResources.ConfirmErrorTitle;
                Description = PinResources.ConfirmErrorMessage;

                return;
            }

            var biometricService = DependencyService.Get<IBiometricAuthenticateService>();

            // The PIN is stored before choosing where to go next, so every path after this point
            // has it saved.
            await _auth.SetPinAsync(Pin);

            // Updates finish here. A first-time setup continues to the fingerprint page when the
            // biometric service reports biometrics enabled, and otherwise to the get-started page;
            // both pages receive the same completion source.
            if (_isUpdate)
            {
                _completionSource.SetResult(true);
            }
            else if (biometricService.IsBiometricEnabled())
            {
                await _navigation.PushAsync(new EnableFingerprintPage(_completionSource));
            }
            else
            {
                await _navigation.PushAsync(new GetStartedPage(_completionSource, _navigation));
            }
        }

        private async Task CreateAsync()
        {
            // A PIN on the auth service's denied list is refused with an alert and cleared, and
            // Mode is left unchanged so the user retries in the same step.
            if (_auth.DeniedPins.Any(pin => pin == Pin))
            {
                await _alert(PinResources.DeniedPinTitle, PinResources.DeniedPinMessage, PinResources.DeniedPinAccept);

                Reset();
                return;
            }

            _initialPin = Pin;
            Reset();
            // Description is chosen after Mode has changed: Create leads to Confirm with
            // ConfirmDescription, and Update leads to UpdateConfirm with ConfirmUpdateDescription.
            Mode = Mode == EntryMode.Create ? EntryMode.Confirm : EntryMode.UpdateConfirm;
            Title = PinResources.ConfirmTitle;
            Description = Mode == EntryMode.Confirm ? PinResources.ConfirmDescription : PinResources.ConfirmUpdateDescription;
        }

        private async Task EnterAsync()
        {
            // The attempt count is read after ValidatePin returns false, and only an exact match
            // with MaxAttempts triggers the wipe. Below that count, PinAttemptFailed is raised for
            // subscribers and the pad is cleared.
            if (!_auth.ValidatePin(Pin))
            {
                if (_auth.PinAttempts == MaxAttempts)
                {
                    // Data is deleted before the alert appears; afterwards the app is sent home
                    // and the source is completed with false.
                    await _auth.DeleteServerAndClientData();

                    await _alert(PinResources.MaxAttemptErrorTitle, PinResources.MaxAttemptErrorMessage, PinResources.MaxAttemptErrorAccept);

                    MessagingCenter.Send(Application.Current, "Uri", "home");
                    _completionSource.SetResult(false);
                }
                else
                {
                    PinAttemptFailed?.Invoke(this, EventArgs.Empty);
                    Reset();
                }
            }
            else
            {
                // Success logs a confirm_pin analytics event and completes the source with true;
                // the null-conditional call makes a missing source a no-op on this path only.
                var properties = new Dictionary<string, string>
                {
                    ["action"] = "pin confirmed"
                };

                AnalyticsHelper.LogEvent("confirm_pin", properties);
                _completionSource?.SetResult(true);
            }
        }

        /// <summary>
        /// Clears the entered digits and all four slots together, so the flags and the length of
        /// Pin stay in step.
        /// </summary>
        private void Reset()
        {
            Pin = string.Empty;
            HasNo1 = false;
            HasNo2 = false;
            HasNo3 = false;
            HasNo4 = false;
        }

        /// <summary>
        /// Update and UpdateConfirm mirror Create and Confirm for changing an existing PIN. The
        /// constructor picks the texts for each mode, and CreateAsync moves each first-entry mode
        /// to its confirm mode.
        /// </summary>
        public enum EntryMode
        {
            Enter,
            Create,
            Confirm,
            Update,
            UpdateConfirm
        }
    }
}
