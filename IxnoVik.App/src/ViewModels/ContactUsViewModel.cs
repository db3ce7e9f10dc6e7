/*
 * Backs the contact page. It works out whether chat is open now, asks for confirmation before
 * phoning, pushes the chat page and opens the feedback survey. The view supplies its navigation
 * and the alert and confirm delegates, so this class can show dialogs without referencing a page.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class ContactUsViewModel
    {
        private readonly IChatServices _chat = DependencyService.Get<IChatServices>();
        private readonly ISurvey _survey = DependencyService.Get<ISurvey>();
        private readonly IWebAddressService _webAddressService = DependencyService.Get<IWebAddressService>();

        private readonly INavigation _navigation;
        private readonly DisplayAlert _alert;
        private readonly DisplayConfirm _confirm;

        public ContactUsViewModel(INavigation navigation, DisplayAlert alert, DisplayConfirm confirm)
        {
            _navigation = navigation;
            _alert = alert;
            _confirm = confirm;
        }

        /// <summary>
        /// True while the time of day is within today's chat opening hours; read when the page binds.
        /// </summary>
        public bool IsChatOpen
        {
            get
            {
                // Today's hours are compared as fractional hours: with Open 8 and Close 20, 19:30
                // gives 19.5 and counts as open, while 20:00 gives 20 and counts as closed.
                var hours = _chat.GetOpeningHoursByDay(DateTime.Now.DayOfWeek);
                var now = DateTime.Now.TimeOfDay.TotalHours;
                return now >= hours.Open && now < hours.Close;
            }
        }

        public ICommand Call => new Command(OnCall);

        public ICommand ShowChat => new Command(OnShowChat);

        public ICommand LeaveFeedback => new Command(OnLeaveFeedback);

        private async void OnCall()
        {
            // The phone is dialled only if the user accepts the confirmation.
            var call = await _confirm(ContactUsResources.CallIxnoVikTitle,
                                      ContactUsResources.CallIxnoVikMessage,
                                      ContactUsResources.CallIxnoVikAccept,
                                      ContactUsResources.CallIxnoVikCancel);
            if (call)
            {
                CallHelper.CallUs("01632960000");
            }
        }

        private async void OnShowChat()
        {
            await _navigation.PushAsync(new LivePersonPage());
        }

        private async void OnLeaveFeedback()
        {
            try
            {
                // A TaskCanceledException from opening the survey is ignored, and any other
                // failure shows an alert.
                await Launcher.OpenAsync(new Uri(_webAddressService.Survey));
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
                await _alert(null, "An error occured submitting your feedback", "OK");
            }
        }
    }
}
