namespace IxnoVik.App.Models
{
    /// <summary>
    /// A home-screen banner: BannerClick takes the Key, OpenUrl the Url.
    /// </summary>
    public class Banner
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
