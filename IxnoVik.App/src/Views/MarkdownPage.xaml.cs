/*
 * Shows a MarkdownViewModel's content in a web view, handing the view model this page's Navigation
 * and letting it decide which URLs may load.
 */
using Xamarin.Forms;
using IxnoVik.App.Helpers;
using IxnoVik.App.ViewModels;

namespace IxnoVik.App.Views
{
    public partial class MarkdownPage : ContentPage
    {
        public MarkdownPage()
        {
            InitializeComponent();
        }

        public MarkdownPage(MarkdownViewModel viewModel) : this()
        {
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            viewModel.Navigation = Navigation;
            BindingContext = viewModel;
        }

        MarkdownViewModel ViewModel => (MarkdownViewModel)BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        /// <summary>
        /// Allowed URLs show the loading state until OnNavigated clears it; refused ones are
        /// cancelled and never set IsLoading.
        /// </summary>
        void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (ViewModel.ShouldLoad(e.Url))
            {
                ViewModel.IsLoading = true;
                return;
            }

            e.Cancel = true;
        }

        void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsLoading = false;
        }
    }
}
