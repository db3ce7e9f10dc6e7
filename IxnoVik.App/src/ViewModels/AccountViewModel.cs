/*
 * Loads the signed-in user's policies as HTML into a web view source and decides which links the
 * web view may follow. Loading starts from the constructor without being awaited, and it runs
 * again on the "CredentialsUpdated" message or the Refresh command, setting IsLoading and DidError
 * around the fetch. ShouldLoadUrl sends document links to a modal page and phone links to a
 * confirm-then-dial flow, returning false to stop the web view. A successful load also starts a
 * review timer, which Cancel stops.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Plugin.Connectivity;
using Plugin.Messaging;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class AccountViewModel : ViewModelBase
    {
        public AccountViewModel(INavigation navigation, DisplayConfirm confirm)
        {
            _navigation = navigation;
            _confirm = confirm;

            // Fire-and-forget: the constructor does not wait for the load, and RefreshSourceAsync
            // catches its own errors.
            RefreshSourceAsync().ConfigureAwait(false);
            // Reloads the content whenever an AuthService sends "CredentialsUpdated".
            MessagingCenter.Subscribe<AuthService>(
                this, "CredentialsUpdated", async sender => await RefreshSourceAsync());
        }

        public bool IsLoading
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool DidError
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public WebViewSource Source
        {
            get => GetValue<WebViewSource>();
            set => SetValue(value);
        }

        public ICommand Refresh => new Command(async () => await RefreshSourceAsync());

        public void Cancel()
        {
            _reviewsTimer?.Cancel();
        }

        public bool ShouldLoadUrl(string url)
        {
            // A document link ends in .pdf or contains either marker. It opens in a modal only
            // when no modal is showing; if one is already open, it falls through to the tel check
            // and is allowed.
            if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                || url.Contains("GetDocumentProxy")
                || url.Contains("YourDocuments"))
            {
                if (_navigation.ModalStack.Count == 0)
                {
                    // The push is not awaited, so returning false cancels the web view's own
                    // navigation at once.
                    _navigation.PushModalAsync(new ModalWebViewPage("Policy Summary", url));

                    return false;
                }
            }

            var uri = new Uri(url);

            if (uri.Scheme == "tel")
            {
                // For tel:0123, AbsolutePath is "0123", so the prompt reads "Call IxnoVik on
                // 0123?". Navigation is cancelled at once while the dialog is still open.
                _confirm.Invoke(null, "Call IxnoVik on " + uri.AbsolutePath + "?", "Call IxnoVik", "Cancel")
                    .ContinueWith(t =>
                    {
                        // The call is placed only when the user picks the accept button.
                        if (!t.Result)
                        {
                            return;
                        }

                        CrossMessaging.Current.PhoneDialer.MakePhoneCall(uri.AbsolutePath, uri.AbsolutePath);
                    });

                return false;
            }

            return true;
        }

        public async Task RefreshSourceAsync()
        {
            try
            {
                // Signed-out users see no change: the flags and Source keep their previous values.
                if (!_auth.IsLoggedIn)
                {
                    return;
                }

                // Offline is reported as an error without attempting the fetch.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DidError = true;
                    IsLoading = false;

                    return;
                }

                IsLoading = true;
                DidError = false;

                var policies = await _content.GetPoliciesAsync();

                // Setting the HTTP base as BaseUrl lets relative links and resources in the
                // returned HTML resolve against that server.
                Source = new HtmlWebViewSource { BaseUrl = Http.BaseUri.ToString(), Html = policies };

                // Each successful load makes a new Timer and replaces the reference, so Cancel
                // reaches only the latest one.
                _reviewsTimer = new Timer(_reviews.RequestReview, 20, "review", true);
            }
            catch (Exception)
            {
                IsLoading = false;
                DidError = true;
            }
        }

        private readonly INavigation _navigation;
        private readonly DisplayConfirm _confirm;
        private readonly IContentService _content = DependencyService.Get<IContentService>();
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IReviews _reviews = DependencyService.Get<IReviews>();
        private Timer _reviewsTimer;
    }
}
