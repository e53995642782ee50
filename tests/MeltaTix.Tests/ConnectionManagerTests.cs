/*
 * Checks ConnectionManager.MakeRequest against a local HttpListener. A reply body comes back as
 * plain text, and an HTTP error status comes back as a fixed ProtocolError JSON string instead of
 * an exception. A connection that cannot be made throws WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MeltaTix.Tests
{
    public class ConnectionManagerTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick an unused port; the socket is stopped at once so the
        /// test listener or the failing request can use that number.
        /// </summary>
        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void ReturnsTheReplyTextOrTheProtocolErrorStatus()
        {
            string prefix = $"http://127.0.0.1:{FreePort()}/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                Task.Run(() =>
                {
                    // Exactly two requests are served, one for each MakeRequest call below; a
                    // third call would wait with no answer.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        byte[] reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.ContentType + " " + body);
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                });

                Assert.Equal("POST application/x-www-form-urlencoded a=1&b=%20", ConnectionManager.MakeRequest(prefix + "ok", "POST", "a=1&b=%20"));
                Assert.Equal("{\"status\":\"ProtocolError\"}", ConnectionManager.MakeRequest(prefix + "missing", "GET", null));
            }
        }

        [Fact]
        public void ThrowsWhenTheRequestCannotBeMade()
        {
            // Nothing listens on the freed port, so the connection is refused and MakeRequest lets
            // the WebException through.
            Assert.Throws<WebException>(() => ConnectionManager.MakeRequest($"http://127.0.0.1:{FreePort()}/", "GET", null));
        }
    }
}
