/*
 * Runs LicenceServer.Program.Start on an OS-chosen loopback port and collects each request line
 * and body in Log. Dispose stops the listener, which ends its accept thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace CheckVA.Tests
{
    /// <summary>
    /// 在进程内启动的授权服务器替身, 作为检查的代理
    /// </summary>
    public class RefusingProxy : IDisposable
    {
        public readonly StringWriter Log = new StringWriter();
        private readonly TcpListener listener;

        public RefusingProxy()
        {
            listener = LicenceServer.Program.Start(0, Log);
        }

        public string Url
        {
            // The port is read back from the listener because it was started with port 0.
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
