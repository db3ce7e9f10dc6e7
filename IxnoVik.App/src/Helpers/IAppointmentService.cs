/*
 * Contract for fetching a collection of Policy models asynchronously.
 */
using IxnoVik.App.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface IAppointmentService
    {
        Task<ICollection<Policy>> GetAsync();
    }
}
