using System.Threading.Tasks;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Offers fingerprint login after the PIN is set; either choice goes on to GetStartedPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnableFingerprintPage : ContentPage
    {
        public EnableFingerprintPage(TaskCompletionSource<bool> completionSource)
        {
            InitializeComponent();
            BindingContext = new EnableFingerprintViewModel(Navigation, completionSource);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        protected override bool OnBackButtonPressed() => true;
    }
}
