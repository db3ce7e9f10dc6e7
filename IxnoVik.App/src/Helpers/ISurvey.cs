/*
 * Contract for running a survey as an awaitable task.
 */
using System.Threading.Tasks;

namespace IxnoVik.App.Helpers
{
    public interface ISurvey
    {
        Task DoSurveyAsync();
    }
}
