/*
 * Exposes the app version string, which VersionService parses into a Version.
 */
namespace IxnoVik.App.Helpers
{
    public interface IAppInformationService
    {
        string Version { get; }
    }
}
