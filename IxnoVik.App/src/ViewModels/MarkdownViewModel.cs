/*
 * Builds an HTML page from a markdown resource for a web view and decides how links tapped inside
 * it are handled. The constructor starts an asynchronous fetch, converts the markdown with
 * CommonMark, wraps it in an HTML template and an optional footer, and publishes the result as
 * Source. ShouldLoad then intercepts navigation: local links open another page of the same kind,
 * and web links leave the app.
 */
using CommonMark;
using IxnoVik.App.Helpers;
using IxnoVik.App.Views;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxnoVik.App.ViewModels
{
    public class MarkdownViewModel : ViewModelBase
    {
        private readonly IResourceService _resources = DependencyService.Get<IResourceService>();
        private readonly string _baseUrl;

        public MarkdownViewModel(string path, string baseUrl, string title, bool noFooter = false)
        {
            // IsLoading is set to true here; the page clears it once the content is shown, and a
            // failed load clears it below.
            IsLoading = true;
            Title = title;
            _baseUrl = baseUrl;

            // Loading runs as a continuation, so the constructor returns before any content
            // exists. t.Result rethrows if the fetch failed, and that failure is logged.
            _resources.GetStringAsync(path).ContinueWith(async t =>
            {
                string markdown = t.Result;
                string content = CommonMarkConverter.Convert(markdown);
                // The template and footer are fetched only after the markdown has loaded; with
                // noFooter set, the footer fetch is skipped and {{FOOTER}} is replaced with an
                // empty string.
                string template = await _resources.GetStringAsync("template.html");
                string footer = noFooter ? string.Empty : await _resources.GetStringAsync("footer.html");

                string html = template.Replace("{{CONTENT}}", content).Replace("{{FOOTER}}", footer);

                // The continuation may run off the UI thread, so the bound Source is assigned on
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Source = new HtmlWebViewSource { BaseUrl = baseUrl, Html = html };
                });
            }).Unwrap().ContinueWith(t =>
            {
                // Because of Unwrap, a failure inside the async lambda, such as a failed template
                // fetch, reaches this handler too, not only a failed first fetch.
                AnalyticsHelper.LogError("MarkdownViewModel", t.Exception.GetBaseException().Message);
                Device.BeginInvokeOnMainThread(() => IsLoading = false);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        #region Bindables

        public bool IsLoading
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public WebViewSource Source
        {
            get { return GetValue<WebViewSource>(); }
            set { SetValue(value); }
        }

        public string Title { get; }

        #endregion


        /// <summary>
        /// Must be set before a local link is followed, since ShouldLoad pushes the new page
        /// through it.
        /// </summary>
        public INavigation Navigation { get; set; }

        public virtual bool ShouldLoad(string url)
        {
            var uri = new Uri(url);
            var path = uri.AbsolutePath.Trim('/');
            var query = uri.ParseQueryString();

            switch (uri.Scheme)
            {
                case "local":
                    MarkdownViewModel viewModel = new MarkdownViewModel(path, _baseUrl, query["title"], query.ContainsKey("nofooter"));
                    Navigation.PushAsync(new MarkdownPage(viewModel));
                    return false;
                case "http":
                case "https":
                    _ = Launcher.OpenAsync(uri);
                    return false;
                default:
                    break;
            }

            return true;
        }
    }
}
