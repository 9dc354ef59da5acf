using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using C3WebApp.Models;
using Newtonsoft.Json;

namespace Tests.WebApp
{
    /// <summary>
    /// Connects to the tester through the connection route as a user does: the route pings the address with a
    /// 1 ms timeout first and answers "Disconnected" when the ping misses (as it may on a busy machine), so the
    /// user presses Connect again; a back end in its own process is waited for until it answers.
    /// </summary>
    public static class ConnectRoute
    {
        public static ConnectionSetupInfo Connect(HttpClient client, string baseUrl, Process backEnd = null)
        {
            return Connect(() => JsonConvert.DeserializeObject<ConnectionSetupInfo>(client.GetStringAsync(baseUrl + "/api/ConnectionSetup/127.0.0.1").Result), info => info.TesterStatus, backEnd);
        }

        /// <summary>Connects until the status is "Connected": a few tries once the back end answers, gives the last answer.</summary>
        public static T Connect<T>(Func<T> connect, Func<T, string> status, Process backEnd = null) where T : class
        {
            T info = null;
            for (int wait = 0, tries = 0; wait < 120 && tries < 5 && (backEnd == null || !backEnd.HasExited); wait++)
            {
                try
                {
                    info = connect();
                    if (status(info) == "Connected")
                        break;
                    tries++;
                }
                catch (AggregateException) { }
                Thread.Sleep(500);
            }
            return info;
        }
    }
}
