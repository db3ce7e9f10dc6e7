/*
 * Carries two keyboard choices for an Entry to its platform effect: which return key to show, and
 * which keyboard or capitalisation to use. Until set, both hold the first member of their enum,
 * Default and UseDefault.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Effects
{
    /// <summary>
    /// Routes to the platform effect "IxnoVik.EntryKeyboardEffect"; the platform side reads these
    /// settings.
    /// </summary>
    public class EntryKeyboard : RoutingEffect
    {

        public EntryKeyboard() : base("IxnoVik.EntryKeyboardEffect")
        {
        }

        public KeyboardReturnTypes KeyboardReturnType
        {
            get;
            set;
        }

        public KeyboardTypeEx KeyboardType
        {
            get;
            set;
        }

        public enum KeyboardReturnTypes
        {
            Default,
            Done,
            Go,
            Next
        }

        public enum KeyboardTypeEx
        {
            UseDefault,
            NumbersOnly,
            CapWords,
            CapCharacters
        }
    }
}
