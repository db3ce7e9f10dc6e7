/*
 * Shows a modal account-linking form and reports its outcome to the caller as a Task<bool>.
 * TryLinkAccount creates a TaskCompletionSource and passes it to both the page and its view model.
 * It then pushes the page modally inside a NavigationPage and, once the task completes, pops the
 * modal on the main thread. The hardware back button completes the task with false. Each entry's
 * Completed event moves focus to the next field, and the postcode is validated when it is
 * completed or loses focus.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkAccountPage : ContentPage
    {
        /// <summary>
        /// Shared with the view model, so whichever side sets a result first completes the task.
        /// </summary>
        readonly TaskCompletionSource<bool> _completionSource;

        LinkAccountPage(TaskCompletionSource<bool> completionSource)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            _completionSource = completionSource;
            BindingContext = new LinkAccountViewModel(Navigation, completionSource, DisplayAlert);
        }

        LinkAccountViewModel ViewModel => (LinkAccountViewModel)BindingContext;

        /// <summary>
        /// The push is not awaited, so the task is returned while the page may still be animating
        /// in.
        /// </summary>
        public static Task<bool> TryLinkAccount(INavigation navigation, bool animated = true)
        {
            var completionSource = new TaskCompletionSource<bool>();
            var root = new LinkAccountPage(completionSource);
            var linkAccountPage = new NavigationPage(root);
            navigation.PushModalAsync(linkAccountPage, animated);
            completionSource.Task.ContinueWith(t => Device.BeginInvokeOnMainThread(async () =>
            {
                // Skips popping when no modal page remains on the stack.
                if (navigation.ModalStack.Count == 0)
                {
                    return;
                }

                await navigation.PopModalAsync();
            }));

            return completionSource.Task;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        protected override bool OnBackButtonPressed()
        {
            _completionSource?.TrySetResult(false);
            // Returning true suppresses the default back navigation, so the page closes only
            // through the continuation in TryLinkAccount.
            return true;
        }

        void OnUnfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            // Replaces a null Text with an empty string.
            if (string.IsNullOrEmpty(entry.Text))
            {
                entry.Text = string.Empty;
            }
        }

        void OnSurnameCompleted(object sender, EventArgs e)
        {
            Initial.Focus();
        }

        void OnInitialCompleted(object sender, EventArgs e)
        {
            PolicyNumber.Focus();
        }

        void OnPolicyNumberCompleted(object sender, EventArgs e)
        {
            Postcode.Focus();
        }

        void OnPostcodeCompleted(object sender, EventArgs e)
        {
            ViewModel.ValidatePostcode();
        }

        void OnPostcodeUnfocused(object sender, EventArgs e)
        {
            ViewModel.ValidatePostcode();
        }
    }
}
