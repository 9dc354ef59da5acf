/*
 * Bundles an application state with an Ethernet connection state, both set by the constructor.
 */
namespace MelreVan
{
    public class StatusModel
    {
        public HostState AppState;
        public EthernetConnectionState ConnectionState;

        public StatusModel(HostState appState, EthernetConnectionState connectionState)
        {
            AppState = appState;
            ConnectionState = connectionState;
        }
    }
}
