using System.Collections.Generic;
using IxnoVik.App.Helpers;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// Records a screen view named after the page's type.
    /// </summary>
    public static class PageExtensions
    {
        public static void SetScreenName(this Page page)
        {
            AnalyticsHelper.LogEvent("screen_view", new Dictionary<string, string> { { "screen_name", page.GetType().Name } });
        }
    }
}
