/*
 * Settings screen code-behind: it builds its SettingsViewModel from the page's navigation and
 * DisplayAlert, shows the version string, and on every appearance records the screen name and
 * refreshes the view model.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public partial class SettingsPage : ContentPage
    {
        private readonly IVersionService _version;

        public SettingsPage()
        {
            _version = DependencyService.Get<IVersionService>();
            // Must run before Version is touched, because it creates the XAML-named label.
            InitializeComponent();
            BindingContext = new SettingsViewModel(Navigation, DisplayAlert, DisplayAlert);
            Version.Text = _version.GetCurrentVersionWithBuildType();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
            ((SettingsViewModel)BindingContext).Refresh();
        }
    }
}
