/*
 * Shows the update prompt, labelling the store button for the App Store on iOS and Google Play
 * elsewhere.
 */
using IxnoVik.App.ViewModels;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public partial class NeedUpdate : ContentPage
    {
        public NeedUpdate()
        {
            InitializeComponent();
            BindingContext = new NeedUpdateViewModel();
            _GoToAppStore.Text = Device.RuntimePlatform == Device.iOS ? "Go To App Store" : "Go To Google Play";
        }
    }
}
