/*
 * Contract for fetching policy content and a claims URL or page.
 */
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IContentService
    {
        Task<string> GetPoliciesAsync();
        string GetClaims(); 
        Task<string> GetClaimsAsync();
    }
}
