/*
 * Wraps the platform analytics service. Button clicks and errors become named events whose
 * parameters pass through LogEvent, and the constants supply the category and name values that
 * callers pass in.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Event names and categories for analytics; every call hands on to the platform's IAnalytics.
    /// </summary>
    public static class AnalyticsHelper
    {
        public const string SmallNavBtn = "Small Navigation Button";
        public const string CTAButton = "CTA Button";
        public const string LargeNavigationButton = "Large Navigation Button";
        public const string Home = "Home";
        public const string Account = "Account";
        public const string Claim = "Claim";
        public const string HintsAndTips = "Hints and Tips";
        public const string Settings = "Settings";

        /// <summary>
        /// Resolved on each use rather than held, so nothing is cached between calls.
        /// </summary>
        private static IAnalytics Analytics => DependencyService.Get<IAnalytics>();

        public static void LogButtonClickEventWith(string category, string name, string label)
        {
            // A click is sent as "button_click" with three parameters, e.g. category "CTA Button",
            // a name and a label.
            LogEvent("button_click", new Dictionary<string, string>
            {
                { "category", category },
                { "name", name },
                { "label", label }
            });
        }

        public static void LogEvent(string name, IDictionary<string, string> parameters = null)
        {
            // A null parameter set is passed on as null.
            Analytics.LogEvent(name, parameters);
        }

        public static void LogError(string source, string message)
        {
            // All errors share one event name, "error", and are told apart by source and message.
            LogEvent("error", new Dictionary<string, string>
            {
                { "source", source },
                { "message", message }
            });
        }

        public static void SetUserId(string id)
        {
            Analytics.SetUserId(id);
        }
    }
}
