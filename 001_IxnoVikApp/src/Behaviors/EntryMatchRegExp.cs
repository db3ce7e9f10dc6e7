using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace IxnoVik.App.Behaviors
{
    /// <summary>
    /// Sets IsMatch whenever the entry text changes, for binding validation state.
    /// </summary>
    public class EntryMatchRegExp : Behavior<Entry>
    {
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
            // Rebuilt on every keystroke; a null or invalid Regex throws here.
            Regex regxp = new Regex(Regex);
            // A null entry text makes IsMatch throw.
            IsMatch = regxp.IsMatch(entry.Text);
        }

        /// <summary>
        /// Registered under the name "IsMatchProperty", not "IsMatch".
        /// </summary>
        public static readonly BindableProperty IsMatchProperty =
            BindableProperty.Create(nameof(IsMatchProperty), typeof(bool), typeof(EntryMatchRegExp), false);
    }
}
