/*
 * Drives a web view that hosts the claim flow. LoadPage subscribes to credential updates and
 * starts the first load; OnClosed removes that subscription and cancels the review timer.
 * OnLoadingUrl inspects each navigation. It cancels tel links and turns them into a confirmed
 * phone call. Reaching the claims-complete path starts the review timer. The source is loaded only
 * when the user is logged in and the device is online.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Plugin.Connectivity;
using Plugin.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    internal class CreateClaimViewModel : ViewModelBase
    {
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IContentService _content = DependencyService.Get<IContentService>();
        private readonly IReviews _reviews = DependencyService.Get<IReviews>();

        private readonly DisplayConfirm _confirm;
        private Timer _reviewTimer;

        /// <summary>
        /// Pairs with LoadPage: removes the subscription it adds and cancels any pending review
        /// timer.
        /// </summary>
        public void OnClosed()
        {
            _reviewTimer?.Cancel();
            MessagingCenter.Unsubscribe<AuthService>(this, "CredentialsUpdated");
        }

        public CreateClaimViewModel(DisplayConfirm confirm)
        {
            _confirm = confirm;
        }

        public void LoadPage()
        {
            // While the page is shown, it reloads whenever AuthService reports new credentials;
            // OnClosed stops that when the page disappears.
            MessagingCenter.Subscribe<AuthService>(this, "CredentialsUpdated", async (sender) =>
            {
                await RefreshSourceAsync();
            });

            // Starts the first load without waiting for it.
            RefreshSourceAsync().ConfigureAwait(false);
        }

        public bool IsLoading { get => GetValue<bool>(); set => SetValue(value); }

        public bool DidError { get => GetValue<bool>(); set => SetValue(value); }

        public WebViewSource Source { get => GetValue<WebViewSource>(); set => SetValue(value); }

        public ICommand Refresh => new Command(OnRefresh);

        public void OnLoadingUrl(UrlEventArgs e)
        {
            var uri = new Uri(e.Url);

            if (uri.Scheme == "tel")
            {
                // Cancelling stops the web view from following the tel link itself; the call goes
                // through the confirmation below.
                e.Cancel = true;

                _confirm(null, "Call " + uri.AbsolutePath + "?", "Call now", "Cancel")
                .ContinueWith(t =>
                {
                    // t.Result is the user's choice, and declining does nothing.
                    if (!t.Result)
                    {
                        return;
                    }

                    // The phone number is the path of the tel URI, such as "01632960000" from
                    // "tel:01632960000". The answer may arrive off the UI thread, so the dialer is
                    // started on the main thread.
                    Device.BeginInvokeOnMainThread(() => CrossMessaging.Current.PhoneDialer.MakePhoneCall(uri.AbsolutePath, uri.AbsolutePath));
                });
            }

            // Reaching this path starts the review timer; the scheme and host of the URL are not
            // checked.
            if (uri.LocalPath == "/uk/claims/complete")
            {
                _reviewTimer = new Timer(_reviews.RequestReview, 5, "review");
            }
        }

        public void Cancel()
        {
            _reviewTimer?.Cancel();
        }

        /// <summary>
        /// A logged-out user gets no load and no error, while an offline device shows the error
        /// state. IsLoading is left true after a successful load; only the failure paths here clear
        /// it.
        /// </summary>
        private async Task RefreshSourceAsync()
        {
            if (!_auth.IsLoggedIn)
            {
                return;
            }

            if (!CrossConnectivity.Current.IsConnected)
            {
                DidError = true;
                IsLoading = false;
                return;
            }

            try
            {
                IsLoading = true;
                DidError = false;
                // GetClaims returns the WebViewSource directly; any exception it throws is logged
                // with this method's name and shown as an error.
                Source = _content.GetClaims();
            }
            catch (Exception ex)
            {
                AnalyticsHelper.LogError("CreateClaimViewModel.RefreshSourceAsync", ex.Message);

                IsLoading = false;
                DidError = true;
            }
        }

        private async void OnRefresh()
        {
            await RefreshSourceAsync();
        }
    }
}
