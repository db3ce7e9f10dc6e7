// Stand-in for the Plugin.Messaging NuGet package (not served here): the phone's dialer. It prints
// the call it places and keeps the last number dialled.
using System;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public string LastNumber { get; private set; }

        public void MakePhoneCall(string number, string name = null)
        {
            LastNumber = number;
            Console.WriteLine($"[dialer] calling {number} ({name})");
        }
    }
}
