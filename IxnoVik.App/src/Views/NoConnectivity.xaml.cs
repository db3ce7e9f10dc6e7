/*
 * A layout whose one bindable setting, RefreshCommand, is forwarded to its _refresh control
 * whenever it changes.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public partial class NoConnectivity : AbsoluteLayout
    {
        public NoConnectivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is forwarded until a value is set, because the callback does not run for the
        /// null default.
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(NoConnectivity), null,
                propertyChanged: (bindable, oldValue, newValue) => ((NoConnectivity)bindable)._refresh.Command = (ICommand)newValue);

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }
    }
}
