/*
 * Hosts a chat web page in a full-screen web view with a loading overlay. A background box and a
 * spinner cover the web view while it loads, and they are toggled on the main thread from
 * IsLoading property changes. Links whose host matches the domain pattern open with the system
 * launcher, and tel links go to the phone dialer. Both kinds of navigation are cancelled inside
 * the web view. While the page is shown, Android resizes the window for the keyboard, and panning
 * is restored when the page disappears.
 */
using IxnoVik.App.Helpers;
using IxnoVik.App.Models;
using Plugin.Messaging;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace IxnoVik.App.Views
{
    public class LivePersonPage : ContentPage
    {
        /// <summary>
        /// Unanchored, so any host containing "ixnovik.com" matches, including subdomains.
        /// </summary>
        static readonly Regex ValidDomain = new Regex("ixnovik\\.com");

        CancellationTokenSource _waitCancellation;

        readonly IReviews _reviews = DependencyService.Get<IReviews>();

        public LivePersonPage()
        {
            var layout = new AbsoluteLayout();
            var background = new BoxView
            {
                BackgroundColor = (Color)App.Current.Resources["LightBackgroundColor"]
            };
            var loader = new ActivityIndicator
            {
                IsRunning = true
            };
            var webView = new WebViewEx
            {
                Source = new UrlWebViewSource {Url = "https://z2.liveper.sn/api/account/YOUR_ACCOUNT_ID/route/campaign/YOUR_CAMPAIGN_ID/engagement/YOUR_ENGAGEMENT_ID"}
            };

            webView.PropertyChanged += (sender, e) => Device.BeginInvokeOnMainThread(() =>
            {
                if (e.PropertyName != "IsLoading")
                {
                    return;
                }

                // The spinner and the background follow IsLoading together, so the overlay
                // disappears once loading ends.
                loader.IsRunning = webView.IsLoading;
                background.IsVisible = webView.IsLoading;
            });

            webView.LoadingUrl += (sender, e) =>
            {
                var uri = new Uri(e.Url);
                // This check and the tel check run independently, and each one can cancel the
                // navigation.
                if (ValidDomain.IsMatch(uri.Host))
                {
                    Launcher.OpenAsync(uri);
                    e.Cancel = true;
                }

                if (uri.Scheme == "tel")
                {
                    // For a tel URI the number is the AbsolutePath, so tel:0123 gives 0123, which
                    // is passed as both the number and the name.
                    CrossMessaging.Current.PhoneDialer.MakePhoneCall(uri.AbsolutePath, uri.AbsolutePath);
                    e.Cancel = true;
                }
            };

            // The order of adding sets the stacking: the background covers the web view, and the
            // spinner sits on top, centred at auto size.
            layout.Children.Add(webView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(background, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(loader, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            Content = layout;
            Title = "Chat to IxnoVik";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.SetScreenName();
            // With Resize the keyboard shrinks the window, so the chat input stays visible.
            App.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }
    }
}
