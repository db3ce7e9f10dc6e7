using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Claim jobs grouped by policy. Takes the Claims tab's navigation so that making a claim can
    /// replace this page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentsPage : ContentPage
    {
        public AppointmentsPage(INavigation navigation)
        {
            InitializeComponent();
            BindingContext = new AppointmentsViewModel(navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((AppointmentsViewModel) BindingContext).OnClosed();
        }
    }
}
