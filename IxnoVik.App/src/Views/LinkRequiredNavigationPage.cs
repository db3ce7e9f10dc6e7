/*
 * A NavigationPage marked with RequireLinked that passes its root page straight to the base.
 */
using IxnoVik.App.Helpers;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    [RequireLinked]
    public class LinkRequiredNavigationPage : NavigationPage
    {
        public LinkRequiredNavigationPage(Page root) : base(root)
        {
        }
    }
}
