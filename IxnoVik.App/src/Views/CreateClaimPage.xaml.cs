/*
 * Keeps its view model in a field so that page events can reach it. Each appearance logs a screen
 * view and then calls LoadPage, and each disappearance calls OnClosed. Every URL the web view is
 * about to load is handed to the view model together with its event args, which carry the cancel
 * flag.
 */
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// The site's claim form for the customer's policy; the page loads on each appearance.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateClaimPage : ContentPage
    {
        readonly CreateClaimViewModel _viewModel;

        public CreateClaimPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new CreateClaimViewModel(DisplayAlert);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
            // This runs on every appearance, not just the first, so coming back to the page loads
            // it again.
            _viewModel.LoadPage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnClosed();
        }

        void OnLoadingUrl(object sender, UrlEventArgs e)
        {
            _viewModel.OnLoadingUrl(e);
        }
    }
}
