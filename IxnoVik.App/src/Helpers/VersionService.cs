/*
 * Builds Version values from the string that IAppInformationService supplies. new Version throws
 * if that string isn't in major.minor[.build[.revision]] form.
 */
using System;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public class VersionService : IVersionService
    {
        public Version GetCurrentVersion()
        {
            return new Version(DependencyService.Get<IAppInformationService>().Version);
        }

        public string GetCurrentVersionWithBuildType()
        {
            var buildType = string.Empty;

            return $"{GetCurrentVersion()?.ToString()} {buildType}";
        }

        /// <summary>
        /// Latest version of the App, do not include ALPHA/BETA/GAMMA.
        /// </summary>
        /// <returns>The latest version.</returns>
        public Version GetLatestVersion()
        {
            return GetCurrentVersion();
        }

        public bool AmILatest()
        {
            // Components are compared one by one, so 1.2 and 1.2.0 count as different.
            return GetCurrentVersion().CompareTo(GetLatestVersion()) == 0;
        }
    }
}
