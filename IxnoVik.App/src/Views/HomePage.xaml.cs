using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// First tab: greeting, banners, the next appointment and the shortcuts to the other tabs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            BindingContext = new HomeViewModel(Navigation, DisplayAlert, DisplayAlert);
        }

        /// <summary>
        /// Login state may have changed while away, so the details are read again on each appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
            ((HomeViewModel) BindingContext).RefreshDetails();
        }
    }
}
