using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace C3BrowserApp.Helpers.WebSocketEngineControl
{
    /// <summary>
    /// Manages active WebSocket connections.
    /// </summary>
    public static class WebSocketManager
    {
        /// <summary>
        /// A concurrent dictionary of active WebSocket connections.
        /// </summary>
        public static ConcurrentDictionary<string, WebSocket> ActiveSockets = new();       
    }
}
