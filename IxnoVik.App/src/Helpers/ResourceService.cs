using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Reads the data files embedded from src/Resources: "hints/boiler.md" is the resource
    /// "IxnoVik.App.Resources.hints.boiler.md". A missing resource faults the task.
    /// </summary>
    public class ResourceService : IResourceService
    {
        public async Task<string> GetStringAsync(string path)
        {
            using (Stream stream = typeof(ResourceService).GetTypeInfo().Assembly.GetManifestResourceStream("IxnoVik.App.Resources." + path.Replace('/', '.')))
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
