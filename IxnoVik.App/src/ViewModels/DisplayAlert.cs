/*
 * Signature for showing an alert with a title, a message and one button.
 */
using System.Threading.Tasks;

namespace IxnoVik.App.ViewModels
{
    public delegate Task DisplayAlert(string title, string message, string accept);
}
