/*
 * Signature for a two-button prompt whose task returns the user's choice as a bool.
 */
using System.Threading.Tasks;

namespace IxnoVik.App.ViewModels
{
    public delegate Task<bool> DisplayConfirm(string title, string message, string accept, string cancel);
}
