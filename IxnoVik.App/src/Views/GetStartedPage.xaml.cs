/*
 * Shows the last screen of the flow and, when the button is tapped, completes the task that the
 * code which created the completion source is awaiting, so that code decides what happens next.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Last step of linking or login: completing the source with true closes the modal.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetStartedPage : ContentPage
    {
        readonly TaskCompletionSource<bool> _completionSource;

        public GetStartedPage(TaskCompletionSource<bool> completionSource, INavigation navigation)
        {
            InitializeComponent();
            _completionSource = completionSource;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }

        void OnGetStarted(object sender, EventArgs e)
        {
            // TrySetResult rather than SetResult: a second tap finds the task already completed
            // and does nothing instead of throwing.
            _completionSource.TrySetResult(true);
        }
    }
}
