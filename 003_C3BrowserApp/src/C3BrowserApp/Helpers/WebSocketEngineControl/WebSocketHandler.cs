using AppFrameWork;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using C3BrowserApp.Helpers.WebSocketDataControl;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace C3BrowserApp.Helpers.WebSocketEngineControl
{
    /// <summary>
    /// Accepts the WebSocket upgrade and tracks the socket in the shared registry. Data is pushed
    /// from a background loop, and this method only waits for the client to close.
    /// </summary>
    public class WebSocketHandler
    {
        public static async Task HandleWebSocketRequest(HttpContext context)
        {
        if (context.WebSockets.IsWebSocketRequest)
        {
            var webSocket = await context.WebSockets.AcceptWebSocketAsync();

            // Generate a unique socket ID for this connection
            string socketId = Guid.NewGuid().ToString();

            // Add the WebSocket connection to the global dictionary
            WebSocketManager.ActiveSockets.TryAdd(socketId, webSocket);

                    var query = context.Request.Query;
                    // Fire-and-forget: the sender runs apart from the receive loop and stops once
                    // the socket leaves the Open state. The query is captured at connect time, so
                    // Type and SubType stay fixed for the whole connection.
                    _= Task.Run(async () => await SendPeriodicUpdates(webSocket, socketId, query));

            try
            {
                // A 4 KB buffer; longer client messages arrive in several receives.
                var buffer = new byte[1024 * 4]; // Buffer for receiving messages

                while (webSocket.State == WebSocketState.Open)
                {
                    bool receivedMessage = false;
                    var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);

                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                                query = context.Request.Query;

                                StringValues type = query["Type"];
                                StringValues subtype = query["SubType"];

                                string message = "";
                            }
                    else if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // Breaking here leads into the finally block, which removes the socket and
                        // sends the closing handshake.
                        break; // Close the connection when a close message is received
                    }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"Unknown message type: {result.MessageType}");
                            }
                        }
            }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $" {MethodBase.GetCurrentMethod().Name} - {ex}");

                    }
            finally
            {
                // Remove the WebSocket when the connection is closed
                WebSocketManager.ActiveSockets.TryRemove(socketId, out _);
                // This runs even after a failed receive. If the socket is already closed or
                // aborted, the error from CloseAsync is logged.
                try
                {
                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed by server", CancellationToken.None);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $" {MethodBase.GetCurrentMethod().Name} - {ex}");
                }
            }
        }
        else
        {
            // Non-WebSocket requests get a 400 with no body.
            context.Response.StatusCode = 400; // Bad Request if not a WebSocket request
        }
        }

        private static async Task SendMessageAsync(WebSocket webSocket, string message)
        {
            byte[] messageBuffer = Encoding.UTF8.GetBytes(message);
            await webSocket.SendAsync(new ArraySegment<byte>(messageBuffer), WebSocketMessageType.Text, true, CancellationToken.None);
        }


        // sends the dynamic messages to the client
        private static async Task SendPeriodicUpdates(WebSocket webSocket, string socketId,IQueryCollection query)
        {
            try
            {
                StringValues type = query["Type"];
                StringValues subtype = query["SubType"];
                while (webSocket.State == WebSocketState.Open)
                {
                    var data = GetWebSocketInputInstance(type, subtype);
                    await SendMessageAsync(webSocket, data);
                    // Fixes the push rate at about two messages per second for each connection. An
                    // unrecognised Type still sends an empty string every tick.
                    await Task.Delay(500); // Send an update every 500ms
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            finally
            {
                // Remove the WebSocket when the connection is closed
                WebSocketManager.ActiveSockets.TryRemove(socketId, out _);
            }
        }

        /// <summary>
        /// It validates the request and gives the correct web socket desired output 
        /// </summary>
        /// <returns>serialized data</returns>
        private static string GetWebSocketInputInstance(StringValues type, StringValues subtype)
        {
            string strDataOut = "";
            try
            {
                // power chart data is requested
                if (type == EnumHelper.GetEnumDescription(WebSocketPrimaryKeys.PowerChart, true))
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        // to get power chart obj
                        var powerChartObj = PowerChartController.GetPowerchartObject(subtype);
                            // If the chart object is null, this serializes to the text "null".
                            strDataOut = JsonConvert.SerializeObject(powerChartObj);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }

            return strDataOut;

        }
    }
}
