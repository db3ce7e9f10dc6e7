using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Root of the Claims tab: make a claim or check appointments.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsPage : ContentPage
    {
        public ClaimsPage()
        {
            InitializeComponent();
            BindingContext = new ClaimsViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }
    }
}
