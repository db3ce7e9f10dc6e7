/*
 * Holds four fixed tutorial slides, built with the view model, and a Done command that pops the
 * page from the navigation passed in. The tutorial must therefore have been pushed onto that same
 * stack, as the settings screen does with PushAsync.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    /// <summary>
    /// The slides of the app tutorial and the command that leaves it.
    /// </summary>
    public class TutorialViewModel : ViewModelBase
    {
        private readonly INavigation _navigation;

        public TutorialViewModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// A plain title and text pair without change notification, so editing one after it is
        /// bound does not update the view.
        /// </summary>
        public class Slide
        {
            public string Title { get; set; }
            public string Text { get; set; }
        }

        public IList<Slide> Slides { get; } = new List<Slide>
        {
            new Slide { Title = "Your account", Text = "Link your policy once, then open the app with your PIN or fingerprint." },
            new Slide { Title = "Claims", Text = "Book an engineer and follow your claims and appointments." },
            new Slide { Title = "Hints & Tips", Text = "Read our guides to plumbing and heating at home." },
            new Slide { Title = "Contact us", Text = "Call or chat with us whenever you need help." }
        };

        public ICommand Done => new Command(OnDone);

        private async void OnDone()
        {
            await _navigation.PopAsync();
        }
    }
}
