/*
 * Contract for platform biometric sign-in. The result comes back through a Command<bool> instead
 * of a return value.
 */
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    public enum BioMetricType { FaceId = 0, TouchId = 1, PassCode = 2, None = 3 };

    public interface IBiometricAuthenticateService
    {
        BioMetricType GetAuthenticationType();
        void AuthenticateUserIDWithTouchID(Command<bool> result);
        bool IsBiometricEnabled();
    }
}
