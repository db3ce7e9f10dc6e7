/*
 * Contract for the current and latest app versions and for comparing them.
 */
using System;

namespace IxnoVik.App.Helpers
{
    public interface IVersionService
    {
        Version GetCurrentVersion();
        Version GetLatestVersion();
        bool AmILatest();
        string GetCurrentVersionWithBuildType();
    }
}
