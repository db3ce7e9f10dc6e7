/*
 * Supplies the HttpClient that Http.Client hands to the app.
 */
using System.Net.Http;

namespace IxnoVik.App.Helpers
{
    public interface IHttpService
    {
        HttpClient Client { get; }
    }
}
