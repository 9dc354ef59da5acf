using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace C3BrowserApp.Helpers.WebSocketEngineControl
{
    /// <summary>
    /// Shared, thread-safe registry of open sockets, keyed by a GUID for each connection. The
    /// handler and the sender loop both remove entries from it.
    /// </summary>
    public static class WebSocketManager
    {
        // global dictionary which contain the each socket
        public static ConcurrentDictionary<string, WebSocket> ActiveSockets = new ConcurrentDictionary<string, WebSocket>();
    }
}
