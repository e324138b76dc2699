/*
 * Serves an HttpListener on a free loopback port that echoes back each request's Content-Type and
 * body. The test checks that MU's three POST helpers send their fixed content types with a utf-8
 * charset and return the reply body. It also checks that a 404 reply surfaces as a WebException.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace CheckVA.Tests
{
    public class MUTests
    {
        /// <summary>
        /// 回送内容类型和内容, /missing 答 404
        /// </summary>
        private static void Echo(HttpListenerContext context)
        {
            // Reads the whole request body before replying, so the echo contains everything the
            // helper sent.
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes(context.Request.ContentType + "|" + body);
            context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        [Fact]
        public void PostsSendBodyWithContentTypeAndReturnReply()
        {
            // Port 0 makes the OS pick a free port. The TcpListener is stopped again so that
            // HttpListener can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                new Thread(() =>
                {
                    // Exactly four requests are served, one for each MU call below.
                    for (int i = 0; i < 4; i++)
                        Echo(listener.GetContext());
                }) { IsBackground = true }.Start();
                Assert.Equal("application/octet-stream;charset=utf-8|流水", MU.HttpReqStream(url, "流水", 5));
                Assert.Equal("application/json;charset=utf-8|{\"no\":1}", MU.HttpReqJson(url, "{\"no\":1}", 5));
                Assert.Equal("application/xml;charset=utf-8|<xml/>", MU.HttpReqXml(url, "", "<xml/>", 5));
                // Even though the 404 reply has a body, the helper throws, and the status stays
                // readable from error.Response.
                WebException error = Assert.Throws<WebException>(() => MU.HttpReqXml(url + "missing", "", "<xml/>", 5));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            }
        }
    }
}
