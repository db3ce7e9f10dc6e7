/*
 * Backs the home screen. It loads promotional banners once at construction, copies login details
 * from the auth service into bindable properties, and looks up the next upcoming appointment.
 * RefreshDetails is the main refresh path: it runs whenever an AuthService sends
 * "CredentialsUpdated", and each run starts its own appointment fetch whose result is applied on
 * the main thread. Navigation is not done here; it is requested by sending MessagingCenter "Uri"
 * or "CurrentPage" messages on the current Application, and most commands also log an analytics
 * click. Alerts and confirmations go through the delegates passed in by the view.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Models;
using IxnoVik.App.Views;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        private readonly INavigation _navigation;
        /// <summary>
        /// These services are resolved from the DependencyService when the instance is created, so
        /// they must be registered before the view model is constructed.
        /// </summary>
        private readonly IAppointmentService _appointments = DependencyService.Get<IAppointmentService>();
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IBannerServices _banners = DependencyService.Get<IBannerServices>();
        private readonly DisplayAlert _alert;
        private readonly DisplayConfirm _confirm;

        public ICollection<Banner> Banners { get => GetValue<ICollection<Banner>>(); set => SetValue(value); }

        public HomeViewModel(INavigation navigation, DisplayAlert alert, DisplayConfirm confirm)
        {
            _navigation = navigation;
            _alert = alert;
            _confirm = confirm;
            // Banners are set on the main thread when the fetch completes; a failed fetch shows none.
            _banners.GetBannersAsync().ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
                Banners = t.IsFaulted || t.IsCanceled ? null : t.Result));

            // Every credentials update sent by an AuthService re-runs RefreshDetails, so the home
            // fields follow login and logout without the view having to ask.
            MessagingCenter.Subscribe<AuthService>(this, "CredentialsUpdated", sender => RefreshDetails());
        }

        public string WelcomeMessage
        {
            get
            {
                // Uses the device's local hour. Hours 0 to 11 give morning, 19 to 23 give evening,
                // and 12 to 18 give afternoon, so 18:59 still reads "Good afternoon" because 18 is
                // not greater than 18.
                var time = DateTime.Now.Hour;
                if (time < 12)
                    return "Good morning";
                if (time > 18)
                    return "Good evening";
                return "Good afternoon";
            }
        }

        public bool IsLoggedIn { get => GetValue<bool>(); set => SetValue(value); }

        public string Username { get => GetValue<string>(); set => SetValue(value); }

        public bool ShowUpcomingAppointment { get => GetValue<bool>(); set => SetValue(value); }

        public bool ShowProductLink { get => GetValue<bool>(); set => SetValue(value); }

        public Appointment Appointment { get => GetValue<Appointment>(); set => SetValue(value); }

        public bool IsInactiveUser
        {
            get => GetValue<bool>();
            set
            {
                SetValue(value);
                // Also writes the flag into the auth service, so code that reads
                // _auth.IsInactiveUser sees the same value as the binding.
                _auth.IsInactiveUser = value;
            }
        }
        public string PolicyNumber { get => GetValue<string>(); set => SetValue(value); }

        public string PostCode { get => GetValue<string>(); set => SetValue(value); }

        private async void OnOpenUrl(string url)
        {
            var uri = new Uri(url);
            switch (uri.Scheme)
            {
                case "http":
                case "https":
                    await Launcher.OpenAsync(uri);
                    break;
                case "app":
                    MessagingCenter.Send(Application.Current, "Uri", uri.AbsolutePath);
                    break;
                default:
                    break;
            }
            // Logged for every scheme, including ignored ones, and always with the blog labels.
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.LargeNavigationButton, "Blog", "Read our Blog");
        }

        private void OnStartChat()
        {
            MessagingCenter.Send(Application.Current, "Uri", "contact-us");
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.LargeNavigationButton, "Contact", "Contact us");
        }

        private async void OnAccountLogin()
        {
            // The link flow opens only when no modal page is already showing, so a second one is
            // not stacked on top; the click is logged either way.
            if (_navigation.ModalStack.Count == 0)
            await LinkAccountPage.TryLinkAccount(_navigation, true);
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Link Account/(login)", "Get started");
        }

        private void OnNavigateTo(string index)
        {
            // int.Parse throws FormatException for a non-numeric parameter before anything is
            // sent. The page index is broadcast first, and only "1", "2" and "3" also log an
            // analytics event.
            MessagingCenter.Send(Application.Current, "CurrentPage", int.Parse(index));
            switch (index)
            {
                case "1":
                    AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.CTAButton, "Link Account", "Manage your account");
                    break;
                case "2":
                    AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.LargeNavigationButton, AnalyticsHelper.Claim, "Your Claim");
                    break;
                case "3":
                    AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.LargeNavigationButton, AnalyticsHelper.HintsAndTips, AnalyticsHelper.HintsAndTips);
                    break;
                default:
                    break;
            }
        }

        private void OnViewFaqs()
        {
            MessagingCenter.Send(Application.Current, "Uri", "faq");
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.LargeNavigationButton, "FAQ", "FAQ");
        }

        private void OnButtonClick(string id)
        {
        }

        private void OnBannerClick(string key)
        {
            switch (key)
            {
                case "chat_now":
                    AnalyticsHelper.LogButtonClickEventWith("Carousel", "Chat now", "Chat now");
                    break;
                case "find_out_more":
                    AnalyticsHelper.LogButtonClickEventWith("Carousel", "Find Out More", "Find Out More");
                    break;
                case "get_a_quote":
                    AnalyticsHelper.LogButtonClickEventWith("Carousel", "Get a quote", "Get a quote");
                    break;
                default:
                    break;
            }
        }

        public void RefreshDetails()
        {
            // The auth state is copied before the login check, so the bindings update even for a
            // logged-out user. That path then hides the appointment and returns without fetching.
            IsLoggedIn = _auth.IsLoggedIn;
            Username = _auth.Username;
            ShowProductLink = IsLoggedIn;
            PolicyNumber = _auth.PolicyNumber;
            PostCode = _auth.Postcode;
            if (!IsLoggedIn)
            {
                ShowUpcomingAppointment = false;
                return;
            }

            // A logged-in user with no policy number counts as inactive; IsLoggedIn is always true
            // here because of the early return above.
            IsInactiveUser = IsLoggedIn && _auth.PolicyNumber == null;

            if (IsLoggedIn)
                ShowProductLink = true;

            // The next booked slot still to come, if any; a failed load hides the banner.
            _appointments.GetAsync().ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
            {
                // Flattens every claim job of every returned item, drops jobs whose date is unset
                // (default DateTime) or already past, and keeps the earliest. For example, jobs
                // tomorrow at 09:00 and next week give tomorrow at 09:00. A faulted or cancelled
                // fetch gives null.
                var next = t.IsFaulted || t.IsCanceled ? null : t.Result.SelectMany(p => p.ClaimJobs)
                    .Where(c => c.AppointmentDate != default(DateTime) && c.AppointmentDate >= DateTime.Now)
                    .OrderBy(c => c.AppointmentDate).FirstOrDefault();
                // Appointment keeps its previous value when nothing is found, so
                // ShowUpcomingAppointment is what hides it. The date uses the full weekday name,
                // the day without a leading zero, the full month name and 24-hour time.
                if (next != null)
                    Appointment = new Appointment
                    {
                        Date = next.AppointmentDate.ToString("dddd d MMMM, HH:mm"),
                        Description = string.IsNullOrEmpty(next.DisplayJobStatus) ? next.JobStatus : next.DisplayJobStatus
                    };
                ShowUpcomingAppointment = next != null;
            }));
        }

        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand StartChat => new Command(OnStartChat);

        public ICommand AccountLogin => new Command(OnAccountLogin);

        public ICommand NavigateTo => new Command<string>(OnNavigateTo);

        public ICommand OpenUrl => new Command<string>(OnOpenUrl);

        public ICommand ViewFaqs => new Command(OnViewFaqs);

        public ICommand ButtonClick => new Command<string>(OnButtonClick);

        public ICommand BannerClick => new Command<string>(OnBannerClick);

        public ICommand LogOut => new Command(OnLogOut);

        private async void OnLogOut()
        {
            // On success the app is sent to "home"; a false result keeps the user on this screen
            // and only shows an alert.
            var wasLoggedOut = await _auth.DeleteServerAndClientData();
            if (wasLoggedOut)
            {
                MessagingCenter.Send(Application.Current, "Uri", "home");
            }
            else
            {
                await _alert(null, "Could not log out. Please try again later", "OK");
            }
        }

        private async void OnLogOut(string message)
        {
            var wasLoggedOut = await _auth.DeleteServerAndClientData();
            if (wasLoggedOut)
            {
                await _alert(null, message, "OK");
                MessagingCenter.Send(Application.Current, "Uri", "home");
            }
            else
            {
                await _alert(null, "Could not log out. Please try again later", "OK");
            }
        }

        public ICommand Call => new Command(OnCall);

        private async void OnCall()
        {
            // A declined confirmation returns without dialling. An accepted one still checks that
            // the device can place calls, and shows an alert instead when it cannot.
            var result = await _confirm(
                HomePageResources.CallIxnoVikTitle,
                HomePageResources.CallIxnoVikMessage,
                HomePageResources.CallIxnoVikAccept,
                HomePageResources.CallIxnoVikCancel);

            if (!result)
                return;

            if (CrossMessaging.Current.PhoneDialer.CanMakePhoneCall)
            {
                CallHelper.CallUs("01632960000");
            }
            else
            {
                await _alert(null, "Failed to load call dialer", "OK");
            }
        }
    }
}
