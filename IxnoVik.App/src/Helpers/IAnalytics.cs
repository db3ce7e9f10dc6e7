/*
 * Analytics contract: set a user ID and log named events with optional parameters.
 */
using System.Collections.Generic;

namespace IxnoVik.App.Helpers
{
    public interface IAnalytics
    {
        void SetUserId(string userID);
        void LogEvent(string name, IDictionary<string, string> parameters = null);
    }
}
