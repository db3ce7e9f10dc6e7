/*
 * An empty View subclass with no members of its own.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public class LivePersonConversation : View
    {
        public LivePersonConversation()
        {
        }
    }
}
