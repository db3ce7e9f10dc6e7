using IxnoVik.App.Models.Hints;
using IxnoVik.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// The articles of one hints category; a tap opens the article.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HintListPage : ContentPage
    {
        public HintListPage(Category category)
        {
            InitializeComponent();
            BindingContext = new HintListViewModel(category, Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
        }
    }
}
