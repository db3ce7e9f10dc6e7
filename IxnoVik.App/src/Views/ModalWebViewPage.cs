/*
 * Opens a URL in a modal web view with a spinner and close button; tel links start a phone call,
 * and web links to hosts matching no DomainWhiteList pattern open externally.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Plugin.Messaging;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public class ModalWebViewPage : NavigationPage
    {
        public ModalWebViewPage(string title, string url) : base(new WebViewPage(title, url))
        {
        }
    }

    class WebViewPage : ContentPage
    {
        private readonly string _title;
        private readonly string _url;

        public WebViewPage(string title, string url)
        {
            _title = title;
            _url = url;
            InitializeComponent();
        }

        void InitializeComponent()
        {
            Title = _title;

            var grid = new Grid();
            var activity = new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            var webView = new WebViewEx
            {
                Source = new UrlWebViewSource{ Url = _url }
            };
            webView.PropertyChanged += (sender, e) => { activity.IsRunning = webView.IsLoading; };
            webView.LoadingUrl += (sender, e) =>
            {
                if (e.Url == _url)
                    return;

                var uri = new Uri(e.Url);

                switch (uri.Scheme)
                {
                    case "tel":
                        CrossMessaging.Current.PhoneDialer.MakePhoneCall(uri.AbsolutePath, uri.AbsolutePath);
                        e.Cancel = true;
                        break;

                    case "http":
                    case "https":
                        if (DomainWhiteList.All(d => !new Regex(d).IsMatch(uri.Host)))
                        {
                            Launcher.OpenAsync(uri);
                            e.Cancel = true;
                        }
                        break;
                }
            };

            grid.Children.Add(webView);
            grid.Children.Add(activity);
            Content = grid;

            ToolbarItems.Add(new ToolbarItem { Command = new Command(OnClose), Icon = "ic_close_white_24dp" });
        }

        /// <summary>
        /// Each entry is a regex tested against the link's host only, not its path.
        /// </summary>
        static readonly string[] DomainWhiteList = new[] { "vars\\.hotjar\\.com$", "fls\\.doubleclick\\.net$", "adservice\\.google\\.co" };

        async void OnClose()
        {
            await Navigation.PopModalAsync();
        }
    }
}
