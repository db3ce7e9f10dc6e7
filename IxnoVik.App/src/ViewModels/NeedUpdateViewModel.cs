/*
 * Offers one command that opens the app's store listing, using the itms-apps scheme on iOS and the
 * market scheme on every other platform.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class NeedUpdateViewModel : ViewModelBase
    {
        public System.Windows.Input.ICommand GoToAppStore
        {
            get { return new Command(OnGoToAppStore); }
        }

        private async void OnGoToAppStore(object obj)
        {
            if(Device.RuntimePlatform == Device.iOS)
            {
                await Launcher.OpenAsync(new System.Uri("itms-apps://itunes.apple.com/gb/app/ixnovik-uk/idAPP_STORE_ID?mt=8"));
            }
            else
            {
                await Launcher.OpenAsync(new System.Uri("market://details?id=com.ixnovik.androidapp&hl=en_GB"));
            }
        }
    }
}
