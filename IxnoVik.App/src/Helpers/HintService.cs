using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoVik.App.Models.Hints;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Hint categories and articles, bundled under src/Resources/hints; the site root is the base
    /// of the article pages.
    /// </summary>
    public class HintService : IHintService
    {
        private readonly IResourceService _resources = DependencyService.Get<IResourceService>();

        public string BaseUrl => Http.BaseUri.ToString();

        public async Task<ICollection<Category>> GetCategoriesAsync()
        {
            return JsonConvert.DeserializeObject<List<Category>>(await _resources.GetStringAsync("hints/categories.json"));
        }

        /// <summary>
        /// The path names the bundled file, e.g. "hints/boiler.md".
        /// </summary>
        public Task<string> GetArticleAsync(string path)
        {
            return _resources.GetStringAsync(path);
        }
    }
}
