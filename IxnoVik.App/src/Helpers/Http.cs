/*
 * Gives shared access to the site root as a Uri and to the platform's HttpClient, which is looked
 * up again on every access.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public static class Http
    {
        private static readonly IWebAddressService _WebAddressService = DependencyService.Get<IWebAddressService>();

        public static Uri BaseUri => new Uri(_WebAddressService.HomePage);

        public static HttpClient Client => DependencyService.Get<IHttpService>().Client;
    }
}
