/*
 * Shows one hint article as markdown, loaded from "hints/{Content}.md" relative to the hint
 * service's base URL. It decides, link by link, whether the web view follows each link or handles
 * it in the app.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Models.Hints;
using IxnoVik.App.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class HintViewModel : MarkdownViewModel
    {
        /// <summary>
        /// Static because it is used in the base constructor call, where instance fields are not
        /// yet available; it is resolved once per class.
        /// </summary>
        private static readonly IHintService _hintService = DependencyService.Get<IHintService>();

        public HintViewModel(INavigation navigation, Article article)
            : base($"hints/{article.Content}.md", _hintService.BaseUrl, article.Title, false)
        {
            Navigation = navigation;
        }

        /// <summary>
        /// tel links are blocked. guide links open another hint built from their title, content and
        /// intro query values. app links are routed through MessagingCenter. https YouTube embeds
        /// are allowed. Every other link is decided by the base class.
        /// </summary>
        public override bool ShouldLoad(string url)
        {
            var uri = new Uri(url);

            switch (uri.Scheme)
            {
                case "tel":
                    return false;

                case "guide":
                    var query = uri.ParseQueryString();
                    var article = new Article
                    {
                        Title = query["title"],
                        Content = query["content"],
                        Intro = query["intro"]
                    };
                    Navigation.PushAsync(new MarkdownPage(new HintViewModel(Navigation, article)));
                    return false;

                case "app":
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "Uri", uri.AbsolutePath);
                    return false;

                case "https":
                    if (uri.Host == "www.youtube.com" && uri.AbsolutePath.StartsWith("/embed", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;

                default:
                    return base.ShouldLoad(url);
            }

            return base.ShouldLoad(url);
        }
    }
}
