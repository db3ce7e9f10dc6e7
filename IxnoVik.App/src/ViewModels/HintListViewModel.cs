/*
 * Exposes the chosen category to its list page and opens each tapped article in a MarkdownPage.
 * That page is backed by a HintViewModel sharing the same navigation stack.
 */
using IxnoVik.App.Models.Hints;
using IxnoVik.App.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class HintListViewModel
    {
        private readonly INavigation _navigation;

        public HintListViewModel(Category category, INavigation navigation)
        {
            Category = category;
            _navigation = navigation;
        }

        public Category Category { get; }

        public ICommand ShowArticle => new Command<Article>(OnShowArticle);

        private async void OnShowArticle(Article article)
        {
            await _navigation.PushAsync(new MarkdownPage(new HintViewModel(_navigation, article)));
        }
    }
}
