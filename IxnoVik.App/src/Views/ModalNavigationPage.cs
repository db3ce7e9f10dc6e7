/*
 * Wraps a page for modal display and gives the root and every page pushed later a close button
 * that dismisses the whole modal.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public class ModalNavigationPage : NavigationPage
    {
        public ModalNavigationPage(Page root) : base(root)
        {
            root.ToolbarItems.Add(new ToolbarItem { Command = new Command(() => Navigation.PopModalAsync()), Icon = "ic_close_white_24dp" });
            Pushed += (sender, e) =>
            {
                e.Page.ToolbarItems.Add(new ToolbarItem { Command = new Command(() => Navigation.PopModalAsync()), Icon = "ic_close_white_24dp" });
            };
        }
    }
}
