/*
 * Contract for hint categories, articles fetched by path, and the BaseUrl they use.
 */
using IxnoVik.App.Models.Hints;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IHintService
    {
        string BaseUrl { get; }

        Task<ICollection<Category>> GetCategoriesAsync();

        Task<string> GetArticleAsync(string path);
    }
}
