/*
 * Loads the hint categories in the background when constructed and handles taps on them. A
 * category with no Url opens its article list. Otherwise the URL scheme decides: app URLs are
 * routed through the "Uri" MessagingCenter message, and http or https URLs open externally. Every
 * tap is logged with a readable name looked up from the category key.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Models.Hints;
using IxnoVik.App.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class HintCategoriesViewModel : ViewModelBase
    {
        private readonly INavigation _navigation;
        private readonly IHintService _hintService = DependencyService.Get<IHintService>();

        public HintCategoriesViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // Categories is assigned from a continuation; reading t.Result rethrows if loading
            // failed, and that failure is logged.
            _hintService.GetCategoriesAsync().ContinueWith(t => Categories = t.Result)
                .ContinueWith(t => AnalyticsHelper.LogError("HintCategoriesViewModel", t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Assigned from a task continuation, not on the UI thread.
        /// </summary>
        public ICollection<Category> Categories { get => GetValue<ICollection<Category>>(); set => SetValue(value); }

        public bool IsBusy { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsDownloading { get => GetValue<bool>(); set => SetValue(value); }

        public ICommand ShowCategory => new Command<Category>(OnShowCategory);

        private async void OnShowCategory(Category category)
        {
            if (string.IsNullOrEmpty(category.Url))
            {
                await _navigation.PushAsync(new HintListPage(category));
            }
            else
            {
                var url = new Uri(category.Url);

                // Other schemes do nothing, but the tap is still logged.
                switch (url.Scheme)
                {
                    case "app":
                        MessagingCenter.Send(Xamarin.Forms.Application.Current, "Uri", url.AbsolutePath);
                        break;

                    case "http":
                    case "https":
                        await Launcher.OpenAsync(url);
                        break;
                }
            }
            // A key not listed below is logged with an empty name.
            string name = "";
            switch (category.Key)
            {
                case "plumbing":
                    name = "Plumbing help";
                    break;
                case "heating":
                    name = "Heating Help";
                    break;
                case "read-blog":
                    name = "Read our blog";
                    break;
                case "faq":
                    name = "Frequently asked questions";
                    break;
                case "contact-us":
                    name = "Contact Us";
                    break;
            }

            AnalyticsHelper.LogButtonClickEventWith(AnalyticsHelper.SmallNavBtn,name,name);
        }
    }
}
