/*
 * Contract for turning a string value into a hash string.
 */
namespace IxnoVik.App.Helpers
{
    public interface IEncryption
    {
        string GetHash(string value);
    }
}
