/*
 * Adds a Shake extension that wobbles a view sideways and brings it back to rest.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Views
{
    public static class ViewAnimationExtensions
    {
        public static void Shake(this View view)
        {
            var animationGroup = new Animation();

            // The child ranges split the run into segments. The offset swings ±10, then ±5, and
            // ends at 0, so the view finishes where it started.
            animationGroup.Add(0.0, 0.08, new Animation(v => view.TranslationX = v, 0, -10));
            animationGroup.Add(0.08, 0.25, new Animation(v => view.TranslationX = v, -10, 10));
            animationGroup.Add(0.25, 0.41, new Animation(v => view.TranslationX = v, 10, -10));
            animationGroup.Add(0.41, 0.58, new Animation(v => view.TranslationX = v, -10, 10));
            animationGroup.Add(0.58, 0.75, new Animation(v => view.TranslationX = v, 10, -5));
            animationGroup.Add(0.75, 0.92, new Animation(v => view.TranslationX = v, -5, 5));
            animationGroup.Add(0.92, 1.0, new Animation(v => view.TranslationX = v, 5, 0));

            // Frames every 16 ms over 195 ms with CubicInOut easing, so each fraction maps to its
            // share of that time; 0.08 is about 16 ms.
            animationGroup.Commit(view, "Shake", 16, 195, Easing.CubicInOut);
        }
    }
}
