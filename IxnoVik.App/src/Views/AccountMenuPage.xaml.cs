using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Root of the Account tab: products, contact details and change of address.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountMenuPage : ContentPage
    {
        public AccountMenuPage()
        {
            InitializeComponent();
            BindingContext = new AccountMenuViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }
    }
}
