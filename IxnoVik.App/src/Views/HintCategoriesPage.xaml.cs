/*
 * Shows hint categories through a HintCategoriesViewModel that gets this page's Navigation, and
 * records the screen name each time the page appears.
 */
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HintCategoriesPage : ContentPage
    {
        public HintCategoriesPage()
        {
            InitializeComponent();
            // Pages pushed from here show a back button with no title.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            BindingContext = new HintCategoriesViewModel(Navigation);
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView) sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }
    }
}
