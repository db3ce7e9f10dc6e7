using System;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    /*
     * This class introduces new features to webview:
     *    Add an IsLoading bindable property
     *    Wrap the LoadingUrl event. This enables ViewModels to prevent navigation without the need for handing events 
     */
    public class WebViewEx : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WebViewEx), default(WebViewSource), BindingMode.OneWay);
        /// <summary>
        /// TwoWay so the renderer can report loading state back to the bound view model.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(WebViewEx), default(bool), BindingMode.TwoWay);

        public WebViewSource Source
        {
            get => (WebViewSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        /// <summary>
        /// Handlers run in subscription order and share the same args, so the last one to set
        /// Cancel wins. The return value is true when navigation should be stopped.
        /// </summary>
        public virtual bool OnLoadingUrl(UrlEventArgs e)
        {
            LoadingUrl?.Invoke(this, e);
            return e.Cancel;
        }

        public event EventHandler<UrlEventArgs> LoadingUrl;
    }
}
