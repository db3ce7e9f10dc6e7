using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// The customer's policies as the site renders them; document and phone links go through the view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPage
    {
        public AccountPage()
        {
            InitializeComponent();
            BindingContext = new AccountViewModel(Navigation, DisplayAlert);
        }

        AccountViewModel ViewModel => (AccountViewModel) BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.Cancel();
        }

        void OnLoadingUrl(object sender, UrlEventArgs e)
        {
            e.Cancel = !ViewModel.ShouldLoadUrl(e.Url);
        }
    }
}
