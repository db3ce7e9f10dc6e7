/*
 * Contract for fetching a collection of Banner models asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IBannerServices
    {
        Task<ICollection<Models.Banner>> GetBannersAsync();
    }
}
