// Stand-in for the BottomBar.XamarinForms NuGet package (not served here): a TabbedPage with the
// two settings MainPage sets; the bar itself is TabbedPage's own.
using Xamarin.Forms;

namespace BottomBar.XamarinForms
{
    public enum BarThemeTypes { Light, DarkWithAlpha, DarkWithoutAlpha }

    public class BottomBarPage : TabbedPage
    {
        public bool FixedMode { get; set; }

        public BarThemeTypes BarTheme { get; set; }
    }
}
