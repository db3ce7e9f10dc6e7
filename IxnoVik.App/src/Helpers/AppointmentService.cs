using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IxnoVik.App.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Loads the customer's policies with their claim jobs and appointments from the site. A site
    /// error is thrown as an exception.
    /// </summary>
    public class AppointmentService : IAppointmentService
    {
        private readonly IAuthService _auth = DependencyService.Get<IAuthService>();

        public async Task<ICollection<Policy>> GetAsync()
        {
            var response = await Http.Client.PostAsync("uk/app/appointments", new FormUrlEncodedContent(
                AuthService.Identity(_auth.Surname, _auth.Initial, _auth.PolicyNumber, _auth.Postcode)));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<Policy>>(await response.Content.ReadAsStringAsync());
        }
    }
}
