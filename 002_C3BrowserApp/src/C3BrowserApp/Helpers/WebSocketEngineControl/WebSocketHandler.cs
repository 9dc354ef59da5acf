using System.Net.WebSockets;
using System.Text;
using AppFrameWork;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;

namespace C3BrowserApp.Helpers.WebSocketEngineControl
{
    /// <summary>
    /// Handles WebSocket requests and manages WebSocket connections.
    /// </summary>
    public class WebSocketHandler
    {
        /// <summary>
        /// Handles a WebSocket request.
        /// </summary>
        /// <param name="context">The HTTP context of the request.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public static async Task HandleWebSocketRequest(HttpContext context)
        {
            // Plain HTTP requests to this endpoint get 400 and no socket is opened.
            if (context.WebSockets.IsWebSocketRequest)
            {
                var webSocket = await context.WebSockets.AcceptWebSocketAsync();
                var socketId = Guid.NewGuid().ToString();
                WebSocketManager.ActiveSockets.TryAdd(socketId, webSocket);

                IQueryCollection query = context.Request.Query;
                // The sender loop runs on its own task while this method keeps receiving, so
                // incoming frames are drained and a Close frame ends the connection. The query is
                // captured once here; the reassignment below does not reach the sender.
                _ = Task.Run(async () => await SendPeriodicUpdates(webSocket, socketId, query));

                try
                {
                    // The 4 KB buffer is reused for every frame; message contents are never read,
                    // only the message type.
                    var buffer = new byte[1024 * 4];
                    while (webSocket.State == WebSocketState.Open)
                    {
                        var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);

                        if (result.MessageType == WebSocketMessageType.Text)
                        {
                            // A text frame re-reads the same request query, which never changes
                            // during the connection.
                            query = context.Request.Query;
                        }
                        else if (result.MessageType == WebSocketMessageType.Close)
                        {
                            break;
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuturePHY, string.Format("Unknown message type: {0}", result.MessageType));
                        }
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger
                        (DebugModeType.FuturePHY, string.Format(" {0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                }
                finally
                {
                    // Remove the WebSocket connection when it's closed
                    WebSocketManager.ActiveSockets.TryRemove(socketId, out _);
                    // CloseAsync runs even after a Close frame or an error. If the socket is already
                    // closed or aborted, the error from CloseAsync is logged.
                    try
                    {
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed by server", CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger
                            (DebugModeType.FuturePHY, string.Format(" {0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                    }
                }
            }
            else
            {
                // 400 marks the request as not being a WebSocket upgrade.
                context.Response.StatusCode = 400;
            }
        }
        /// <summary>
        /// Sends a message to a WebSocket.
        /// </summary>
        /// <param name="webSocket"> The WebSocket.</param>
        /// <param name="message">The message to send.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private static async Task SendMessageAsync(WebSocket webSocket, string message)
        {
            var messageBuffer = Encoding.UTF8.GetBytes(message);
            await webSocket.SendAsync(new ArraySegment<byte>(messageBuffer), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        /// <summary>
        /// Sends periodic updates to a WebSocket.
        /// </summary>
        /// <param name="webSocket">The WebSocket.</param>
        /// <param name="socketId">the socket ID of the websocket.</param>
        /// <param name="query">The query parameters.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private static async Task SendPeriodicUpdates(WebSocket webSocket, string socketId, IQueryCollection query)
        {
            try
            {
                // Type and SubType are read once, so a client must reconnect to change what it
                // receives.
                StringValues type = query["Type"];
                StringValues subtype = query["SubType"];

                while (webSocket.State == WebSocketState.Open)
                {
                    var data = GetWebSocketInputInstance(type, subtype);
                    await SendMessageAsync(webSocket, data);
                    // Updates are sent about every 500 ms, plus the time taken to build and send
                    // each one.
                    await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger
                       (DebugModeType.FuturePHY, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Both the sender and the receiver remove the id; TryRemove makes the second
                // removal a no-op.
                WebSocketManager.ActiveSockets.TryRemove(socketId, out _);
            }
        }
        /// <summary>
        /// Gets the WebSocket input instance based on the provided type and subtype.
        /// </summary>
        /// <param name="type">The primary key type.</param>
        /// <param name="subtype">The secondary key type.</param>
        /// <returns>the websocket Data to be sent to respective socket.</returns>
        private static string GetWebSocketInputInstance(StringValues type, StringValues subtype)
        {
            // An unknown type or a failure sends an empty string rather than closing the socket.
            var resultString = "";
            try
            {
                // Only the PowerChart type yields data; any other type leaves the result empty.
                if (type == EnumHelper.GetEnumDescription(WebSocketPrimaryKeys.PowerChart))
                {
                    dynamic objResult = WebSocketDataControl.PowerChartController.GetPowerchartObject(subtype);
                    resultString = JsonConvert.SerializeObject(objResult);
                    // Send to the Live Power chart
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuturePHY, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return resultString;
        }
    }
}
