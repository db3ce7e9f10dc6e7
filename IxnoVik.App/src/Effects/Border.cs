using Xamarin.Forms;

namespace IxnoVik.App.Effects
{
    /// <summary>
    /// Routes to the platform effect registered as "IxnoVik.BorderEffect".
    /// </summary>
    public class Border : RoutingEffect
    {
        public Border() : base("IxnoVik.BorderEffect")
        {
        }


        public Color Color
        {
            get;
            set;
        }


        public int Width
        {
            get;
            set;
        }
    }
}
