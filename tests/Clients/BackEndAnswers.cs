using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Clients
{
    /// <summary>
    /// Answers the clients' calls on the back end's local port with what a test gives, and keeps the
    /// requests it got. The clients name their ports (3003, 2002), so their tests run one at a time.
    /// </summary>
    sealed class BackEndAnswers : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<string, string> answer;
        public readonly List<Request> Requests = new List<Request>();

        public class Request
        {
            public string Method, PathAndQuery, ContentType, Body;
        }

        public BackEndAnswers(int port, Func<string, string> answerForPathAndQuery)
        {
            answer = answerForPathAndQuery;
            // HttpListener only accepts a prefix that ends in a slash.
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    // GetContext blocks until a request arrives; once Dispose stops the listener
                    // it throws, and the filter below swallows only that case.
                    HttpListenerContext ctx = listener.GetContext();
                    var request = new Request { Method = ctx.Request.HttpMethod, PathAndQuery = ctx.Request.Url.PathAndQuery, ContentType = ctx.Request.ContentType };
                    using (var reader = new StreamReader(ctx.Request.InputStream))
                        request.Body = reader.ReadToEnd();
                    lock (Requests)
                        Requests.Add(request);
                    // A null answer goes out as an empty body; every reply is labelled
                    // application/json whatever its text.
                    byte[] bytes = Encoding.UTF8.GetBytes(answer(request.PathAndQuery) ?? "");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }

    [CollectionDefinition("Client ports", DisableParallelization = true)]
    public class ClientPortsCollection
    {
    }
}
