/*
 * Platform side of review prompts; Reviews decides when RequestReview is called.
 */
namespace IxnoVik.App.Helpers
{
    public interface IPlatformReviews
    {
        void RequestReview();
        void HideCurrentReviewPopup();
    }
}
