/*
 * Draws a full-width green banner with an event icon, a date label and a description label in one
 * centred horizontal row. Each of the two bindable string properties has a change callback that
 * copies the new value into its label, and the CLR setters also make that copy directly.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public class AppointmentBanner : Frame
    {
        /// <summary>
        /// TwoWay is the default binding mode, so a binding with no mode set can also write back to
        /// the source.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
            "Description", typeof(string), typeof(AppointmentBanner), null, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) => ((AppointmentBanner) sender).SetDescription((string) newValue));

        public string Description
        {
            get { return (string) GetValue(DescriptionProperty); }
            set
            {
                SetValue(DescriptionProperty, value);
                SetDescription(value);
            }
        }
        public static readonly BindableProperty DateProperty = BindableProperty.Create(
            "Date", typeof(string), typeof(AppointmentBanner), null, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) => ((AppointmentBanner) sender).SetDate((string) newValue));

        public string Date
        {
            get { return (string) GetValue(DateProperty); }
            set
            {
                SetValue(DateProperty, value);
                SetDate(value);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so both labels already exist when
        /// InitializeComponent places them in the row.
        /// </summary>
        private readonly Label _date = new Label {VerticalOptions = LayoutOptions.Center };
        private readonly Label _description = new Label {VerticalOptions= LayoutOptions.Center };

        public AppointmentBanner()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            CornerRadius = 0;
            BackgroundColor = Color.FromHex("#b3d143");
            Padding = new Thickness(0);
            Content = new StackLayout
            {
                Children =
                {
                    new Image {Source= "ic_event_black_24dp", VerticalOptions = LayoutOptions.Center,WidthRequest =24,HeightRequest =24 },
                    _date,
                    _description
                },
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 4
            };
        }

        private void SetDescription(string description)
        {
            _description.Text = description;
        }

        private void SetDate(string date)
        {
            _date.Text = date;
        }


    }
}
