/*
 * Throttles app review prompts. A request reaches the platform only if the user hasn't reviewed
 * and at least 28 days have passed since the last request; both values are kept in app settings.
 */
using System;
using Plugin.Settings;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public class Reviews : IReviews
    {
        private readonly IPlatformReviews _platformReviews = DependencyService.Get<IPlatformReviews>();

        static bool HasReviewed
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(HasReviewed), false);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(HasReviewed), value);
        }

        public static DateTime LastReviewRequest
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(LastReviewRequest), DateTime.MinValue);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(LastReviewRequest), value);
        }

        public void RequestReview()
        {
            if (HasReviewed)
                return;

            // A stored MaxValue skips the wait, since AddDays on it would throw. The default
            // MinValue always passes, so the first request goes through at once.
            if (LastReviewRequest != DateTime.MaxValue)
            {
                // E.g. a request on the 1st blocks further requests until the same time on the
                // 29th.
                if (LastReviewRequest.AddDays(28) > DateTime.Now)
                    return;
            }

            // Stamped before the platform call, so a failure there still starts a new 28-day wait.
            LastReviewRequest = DateTime.Now;

            _platformReviews.RequestReview();
        }

        public void HideCurrentReviewPopup()
        {
            _platformReviews.HideCurrentReviewPopup();
        }
    }
}
