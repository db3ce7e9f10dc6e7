/*
 * Turns three account menu taps into navigation. Two handlers log an analytics button click and
 * push an app page onto the navigation stack passed to the constructor. The third opens an address
 * from the web address service in the system launcher.
 */
using System;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class AccountMenuViewModel : ViewModelBase
    {
        private readonly IWebAddressService _WebAddressService = DependencyService.Get<IWebAddressService>();

        public AccountMenuViewModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// Each read of a command property builds a new Command around the handler, so a binding
        /// that reads it again gets a different instance.
        /// </summary>
        public ICommand ViewProducts => new Command(OnViewProducts);

        public ICommand UpdateContactDetails => new Command(OnUpdateContactDetails);

        public ICommand ChangeAddress => new Command(OnChangeAddress);

        private readonly INavigation _navigation;

        private async void OnViewProducts(object obj)
        {
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn, "View your product", "View your product");
            await _navigation.PushAsync(new AccountPage());
        }

        private async void OnUpdateContactDetails(object obj)
        {
            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn, "Update Contact details", "Update your contact details");
            await _navigation.PushAsync(new ContactDetailsPage());
        }

        private async void OnChangeAddress(object obj)
        {
            // This action logs no analytics event, and the service string goes straight into Uri,
            // which throws unless it is an absolute address.
            await Launcher.OpenAsync(new Uri(_WebAddressService.ChangeAddress));
        }
    }
}
