/*
 * Shows a login screen whose outcome is reported through a TaskCompletionSource<bool>.
 * TryLoginAccount creates that source, pushes the page modally inside a NavigationPage and returns
 * the source's task; once the task completes, the top modal is popped on the main thread. The same
 * source goes to the view model, and the back button resolves it with false.
 */
using System.Threading.Tasks;
using IxnoVik.App.Behaviors;
using IxnoVik.App.Effects;
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        #region Fields

        private readonly TaskCompletionSource<bool> _completionSource;

        #endregion

        #region Constructor

        public LoginPage(TaskCompletionSource<bool> completionSource)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            BindingContext = new LoginPageViewModel(Navigation, completionSource, DisplayAlert, DisplayAlert);
            NavigationPage.SetHasNavigationBar(this, false);
            _completionSource = completionSource;
        }

        #endregion

        #region Properties

        private LoginPageViewModel ViewModel => (LoginPageViewModel) BindingContext;

        #endregion

        #region Public Methods

        public static Task<bool> TryLoginAccount(INavigation navigation, bool animated = true)
        {
            var completionSource = new TaskCompletionSource<bool>();
            // The push is not awaited, so the task is returned as soon as navigation starts.
            navigation.PushModalAsync(new NavigationPage(new LoginPage(completionSource)), animated);

            // ContinueWith can run off the UI thread, so the pop is marshalled back to the main
            // thread.
            completionSource.Task.ContinueWith(t =>
                 Device.BeginInvokeOnMainThread(async () =>
                 {
                     // Skips the pop when no modal is open, for example if it was already
                     // dismissed.
                     if (navigation.ModalStack.Count == 0)
                         return;
                     await navigation.PopModalAsync();
                 })
            );

            return completionSource.Task;
        }

        #endregion

        #region Navigation

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        protected override bool OnBackButtonPressed()
        {
            // TrySetResult does not throw if the task has already completed, so repeated presses
            // are harmless.
            _completionSource?.TrySetResult(false);

            // Returning true cancels the default back navigation, so the page closes only through
            // the continuation in TryLoginAccount.
            return true;
        }

        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry) sender;
            if (string.IsNullOrEmpty(entry.Text))
            {
                // Turns a null Text into an empty string.
                entry.Text = string.Empty;
                return;
            }
        }

        private void OnUsernameCompleted(object sender, System.EventArgs e)
        {
            ViewModel.ValidateUsername();
            if (!ViewModel.IsUsernameValid) return;
        }

        private void OnSubmit(object sender, System.EventArgs e)
        {
            // Entry controls have completed event
            // But on iOS the return key is "Done"
            // BUG: https://github.com/xamarin/Xamarin.Forms/issues/2977
            // So anyway we force users to type in login details
            ViewModel.ValidateUsername();
            // The password is checked only after the username passes, and submit requires both to
            // be valid.
            if (ViewModel.IsUsernameValid)
            {
                ViewModel.ValidatePassword();
            }

            if (ViewModel.IsUsernameValid && ViewModel.IsPasswordValid)
            {
                ViewModel.OnSubmit();
            }
        }
        #endregion
    }
}
