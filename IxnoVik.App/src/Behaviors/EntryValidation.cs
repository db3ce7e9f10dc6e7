/*
 * Constrains an Entry on each text change: input longer than MaxLength is put back to the previous
 * text, and when ToUpper is set the text is upper-cased.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Behaviors
{
    public class EntryValidation : Behavior<Entry>
    {
        /// <summary>
        /// At its default of 0, any non-empty input is rejected.
        /// </summary>
        public int MaxLength { get; set; }

        public bool ToUpper { get; set; }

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
            Entry entry = (Entry)sender;

            var text = e.NewTextValue;

            if (e.NewTextValue?.Length > MaxLength)
                text = e.OldTextValue ?? string.Empty;

            if (ToUpper)
                text = text?.ToUpper();

            // A correction is written with the handler unhooked, so that write's own TextChanged
            // doesn't run this check again.
            if (text == e.NewTextValue)
                return;

            entry.TextChanged -= OnTextChanged;
            entry.Text = text;
            entry.TextChanged += OnTextChanged;
        }
    }
}
