/*
 * Contract for loading the user's contact details and saving edits, which returns validation
 * results.
 */
using IxnoVik.App.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public interface IAccountServices
    {
        Task<ContactDetails> GetContactDetailsAsync();
        Task<UpdateContactDetailsValidationResults> SaveContactDetailsAsync(ContactDetails contactDetails);
    }
}
