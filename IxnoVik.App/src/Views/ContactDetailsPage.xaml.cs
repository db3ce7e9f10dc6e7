/*
 * Binds the page to a new ContactDetailsViewModel and slides the Success element in from the right
 * when the view model reports that IsSuccess changed. Leaving the page calls Cancel on the view
 * model.
 */
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactDetailsPage : ContentPage
    {
        public ContactDetailsPage()
        {
            InitializeComponent();
            var viewModel = new ContactDetailsViewModel();

            viewModel.PropertyChanged += (sender, e) =>
            {
                // The animation runs on every IsSuccess change, whether the new value is true or
                // false.
                if (e.PropertyName == nameof(ContactDetailsViewModel.IsSuccess))
                {
                    Success.TranslateTo(0, 0, 195, Easing.CubicInOut);
                }
            };
            
            BindingContext = viewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Each size allocation moves Success one page-width to the right, off screen, before
            // it is shown. This undoes an earlier slide-in.
            Success.TranslationX = width;
            Success.IsVisible = true;
            base.OnSizeAllocated(width, height);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((ContactDetailsViewModel) BindingContext).Cancel();
        }
    }
}
