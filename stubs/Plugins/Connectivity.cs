// Stand-in for the Xam.Plugin.Connectivity package (not served by any registry here).
// The host is always connected; a server that can't be reached shows as a connection error
// of the HTTP call instead.
namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// The device's network state.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    /// <summary>
    /// Entry point of the connectivity plug-in.
    /// </summary>
    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static IConnectivity Current { get; set; } = new ConnectivityImplementation();
    }

    /// <summary>
    /// Reports the host as connected.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }
}
