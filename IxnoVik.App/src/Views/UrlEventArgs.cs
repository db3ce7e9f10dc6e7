/*
 * Carries a URL to LoadingUrl handlers, which set Cancel to make OnLoadingUrl report the load as
 * blocked.
 */
using System;

namespace IxnoVik.App.Views
{
    public class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(string url)
        {
            Url = url;
        }

        public bool Cancel { get; set; }

        public string Url { get; }
    }
}
