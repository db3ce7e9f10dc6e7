/*
 * Contract for reading a resource at a path as a string, asynchronously.
 */
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IResourceService
    {
        Task<string> GetStringAsync(string path);
    }
}
