using System.Collections.Generic;

namespace IxnoVik.App.Models.Hints
{
    /// <summary>
    /// A hints category: either a list of articles, or a Url that opens elsewhere.
    /// </summary>
    public class Category
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public ICollection<Article> Articles { get; set; }
    }
}
