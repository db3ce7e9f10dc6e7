/*
 * Handles the claims menu: each of its two commands logs an analytics button click, then pushes a
 * page onto the navigation stack it was given.
 */
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class ClaimsViewModel : ViewModelBase
    {
        public ClaimsViewModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// A new Command wraps the handler on every read, and the async void handlers let
        /// navigation run without the binding awaiting it.
        /// </summary>
        public ICommand CreateClaim => new Command(OnCreateClaim);

        public ICommand ViewAppointments => new Command(OnViewAppointments);

        private readonly INavigation _navigation;
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();
        private readonly IWebAddressService _webService = DependencyService.Get<IWebAddressService>();

        private async void OnCreateClaim()
        {
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn, "New Claim", "Log a new claim");
            await _navigation.PushAsync(new CreateClaimPage());
        }

        private async void OnViewAppointments()
        {
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn, "Check your appointments", "Check your appointments");
            // The appointments page is handed this navigation object instead of using its own.
            await _navigation.PushAsync(new AppointmentsPage(_navigation));
        }
    }
}
