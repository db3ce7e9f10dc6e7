/*
 * A grid menu row whose bindable properties are pushed straight into its named child controls by
 * their property-changed callbacks: Text into _text, Image and ImageSize into _image, Command and
 * CommandParameter into the _tap recognizer. Taps also reach a separate _track recognizer that
 * logs an analytics event.
 */
using System.Collections.Generic;
using System.Windows.Input;
using IxnoVik.App.Helpers;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
	public partial class MenuListItem : Grid
	{
		public MenuListItem ()
		{
			InitializeComponent ();
            // _track has its own command, so every tap is logged whatever Command is bound to
            // _tap.
            _track.Command = new Command(OnTrack);
		}

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null, propertyChanged: (bindable, oldValue, newValue) => ((MenuListItem)bindable)._text.Text = (string)newValue);
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(MenuItem), null, propertyChanged: (bindable, oldValue, newValue) => ((MenuListItem)bindable)._image.Source = (ImageSource)newValue);
        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null, propertyChanged: (bindable, oldValue, newValue) => ((MenuListItem)bindable)._tap.Command = (ICommand)newValue);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null, propertyChanged: (bindable, oldValue, newValue) => ((MenuListItem)bindable)._tap.CommandParameter = newValue);
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The callback runs only on a change, so the default of 36 is never written to
        /// _image.WidthRequest; only width is ever set, never height.
        /// </summary>
        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(nameof(ImageSize), typeof(int), typeof(MenuItem), 36, propertyChanged: (bindable, oldValue, newValue) => ((MenuListItem)bindable)._image.WidthRequest = (int)newValue);
        public int ImageSize
        {
            get => (int)GetValue(ImageSizeProperty);
            set => SetValue(ImageSizeProperty, value);
        }

        /// <summary>
        /// Logs Text as it is at tap time; an unset Text sends a null item value.
        /// </summary>
        void OnTrack()
        {
            AnalyticsHelper.LogEvent("menu_click", new Dictionary<string, string>
            {
                { "item", Text },
            });
        }
    }
}
