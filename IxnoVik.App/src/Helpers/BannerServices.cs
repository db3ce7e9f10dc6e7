/*
 * Loads the home-screen banners by reading the bundled banners.json through the resource service
 * and parsing it into a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoVik.App.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// The home-screen banners from the bundled banners.json.
    /// </summary>
    public class BannerServices : IBannerServices
    {
        private readonly IResourceService _resources = DependencyService.Get<IResourceService>();

        public async Task<ICollection<Banner>> GetBannersAsync()
        {
            // The file is read again on every call; nothing is cached.
            return JsonConvert.DeserializeObject<List<Banner>>(await _resources.GetStringAsync("banners.json"));
        }
    }
}
