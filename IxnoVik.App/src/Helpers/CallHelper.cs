using Plugin.Messaging;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Dials a number through the phone's dialer, when the device can make calls.
    /// </summary>
    public static class CallHelper
    {
        public static void CallUs(string number)
        {
            var dialer = CrossMessaging.Current.PhoneDialer;
            if (dialer.CanMakePhoneCall)
            {
                dialer.MakePhoneCall(number, number);
            }
        }
    }
}
