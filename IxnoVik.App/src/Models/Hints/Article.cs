namespace IxnoVik.App.Models.Hints
{
    /// <summary>
    /// Content names the bundled markdown file: hints/{Content}.md.
    /// </summary>
    public class Article
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string Intro { get; set; }
    }
}
