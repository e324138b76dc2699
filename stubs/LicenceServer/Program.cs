// 替身: 代替厂商的授权服务器 (va.example:8167, autoposwhite.example), 作为 HTTP 代理在 127.0.0.1 上接收每个检查, 打印请求行和内容, 一律以 403 拒绝.
// 它没有平台私钥, 不解密也不签名任何应答.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public class Program
    {
        /// <summary>
        /// 启动替身: LicenceServer PORT
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("LicenceServer PORT");
                return;
            }
            Start(int.Parse(args[0]), Console.Out);
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 在 127.0.0.1 的 port 上监听, 请求写入 log
        /// </summary>
        public static TcpListener Start(int port, TextWriter log)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    try
                    {
                        Refuse(client, log);
                    }
                    catch (IOException) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// 读取一个请求, 记录后以 403 拒绝
        /// </summary>
        private static void Refuse(TcpClient client, TextWriter log)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StringBuilder head = new StringBuilder();
                int b;
                while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                    head.Append((char)b);
                string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                int length = 0;
                foreach (string line in lines)
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                byte[] body = new byte[length];
                for (int read = 0, n = 1; read < length && n > 0; read += n)
                    n = stream.Read(body, read, length - read);
                lock (log)
                {
                    log.WriteLine(lines[0]);
                    log.WriteLine(Encoding.UTF8.GetString(body));
                }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
            }
        }
    }
}
