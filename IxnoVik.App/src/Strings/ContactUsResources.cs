namespace IxnoVik.App
{
    /// <summary>
    /// Text for the contact us screen.
    /// </summary>
    public static class ContactUsResources
    {
        public static string CallIxnoVikTitle => "Call IxnoVik";
        public static string CallIxnoVikMessage => "Would you like to call us on 01632 960000?";
        public static string CallIxnoVikAccept => "Call";
        public static string CallIxnoVikCancel => "Cancel";
    }
}
