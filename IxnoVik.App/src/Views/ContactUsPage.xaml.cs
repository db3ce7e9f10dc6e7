/*
 * Gives its view model the page's navigation and DisplayAlert twice. Each method group binds to
 * whichever DisplayAlert overload matches that parameter's delegate type. A screen view is logged
 * on every appearance.
 */
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Call, chat (only while chat is open) and feedback.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();
            BindingContext = new ContactUsViewModel(Navigation, DisplayAlert, DisplayAlert);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }
    }
}
