// Stand-in for the Plugin.Connectivity NuGet package (not served here): the device's network
// state, connected unless the setting IXNOVIK_OFFLINE=1; a test may set it.
using System;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        public bool IsConnected => Environment.GetEnvironmentVariable("IXNOVIK_OFFLINE") != "1";
    }
}
