/*
 * Contract for asking for an app review and hiding the prompt.
 */
namespace IxnoVik.App.Helpers
{
    public interface IReviews
    {
        void RequestReview();
        void HideCurrentReviewPopup();
    }
}
