/*
 * Texts for the home screen's call prompt; they duplicate ContactUsResources, so changing one
 * leaves the other as it was.
 */
namespace IxnoVik.App
{
    /// <summary>
    /// Text for the home screen.
    /// </summary>
    public static class HomePageResources
    {
        public static string CallIxnoVikTitle => "Call IxnoVik";
        public static string CallIxnoVikMessage => "Would you like to call us on 01632 960000?";
        public static string CallIxnoVikAccept => "Call";
        public static string CallIxnoVikCancel => "Cancel";
    }
}
