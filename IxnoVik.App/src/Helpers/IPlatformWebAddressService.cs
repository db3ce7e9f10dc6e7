/*
 * Gives the platform's FAQ path, which is appended to HomePage, and the survey address.
 */
namespace IxnoVik.App.Helpers
{
    public interface IPlatformWebAddressService
    {
        string FaqsWithoutHostname { get; }
        string Survey { get; }
    }
}
