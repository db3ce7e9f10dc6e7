// Stand-in for the CommonMark.NET NuGet package (not served here): hands on to Markdig.
namespace CommonMark
{
    public static class CommonMarkConverter
    {
        public static string Convert(string source) => Markdig.Markdown.ToHtml(source);
    }
}
