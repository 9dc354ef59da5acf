/*
 * Pairs the host application state with its Ethernet connection state; the parameterless
 * constructor leaves both at their enum defaults.
 */
namespace QiDataResultsModel.Models
{
    public class StatusModel
    {
        public AppFrameWork.HostState AppState;
        public AppFrameWork.EthernetConnectionState ConnectionState;
        public StatusModel() { }
        public StatusModel(AppFrameWork.HostState appState, AppFrameWork.EthernetConnectionState connectionState)
        {
            AppState = appState;
            ConnectionState = connectionState;
        }
    }
}
