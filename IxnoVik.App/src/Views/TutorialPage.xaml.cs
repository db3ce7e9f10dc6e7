/*
 * Tutorial screen code-behind: it binds a TutorialViewModel and, when the carousel position
 * changes, looks up the slide at the new position.
 */
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public partial class TutorialPage : ContentPage
    {
        public TutorialPage()
        {
            InitializeComponent();
            BindingContext = new TutorialViewModel(Navigation);
        }

        private void OnCarouselPositionSelected(object sender, PositionSelectedEventArgs e)
        {
            var slides = ((CarouselViewControl)sender).ItemsSource.Cast<TutorialViewModel.Slide>();
            // ElementAt throws if NewValue lies outside the slide list.
            slides.ElementAt(e.NewValue);
        }
    }
}
