/*
 * Keeps a bindable IsMatch flag on an Entry that tells whether the Entry's text matches the Regex
 * pattern. Attaching hooks TextChanged and detaching unhooks it. Each text change rebuilds the
 * pattern and resets the flag, which stays at its default of false until the first change.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace IxnoVik.App.Behaviors
{
    public class EntryMatchRegExp : Behavior<Entry>
    {
        /// <summary>
        /// Regex.IsMatch finds a match anywhere in the text unless the pattern is anchored with ^
        /// and $.
        /// </summary>
        public string Regex { get; set; }

        public bool IsMatch
        {
            get => (bool)GetValue(IsMatchProperty);
            private set => SetValue(IsMatchProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnTextChanged;
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // Rebuilt on every keystroke; an invalid Regex throws here, and no Regex matches anything.
            Regex regxp = new Regex(Regex ?? string.Empty);
            // A null entry text is matched as empty.
            IsMatch = regxp.IsMatch(entry.Text ?? string.Empty);
        }

        /// <summary>
        /// Bindable so that triggers or bindings can react to IsMatch; Regex is a plain property
        /// and can't be bound.
        /// </summary>
        public static readonly BindableProperty IsMatchProperty =
            BindableProperty.Create(nameof(IsMatch), typeof(bool), typeof(EntryMatchRegExp), false);
    }
}
