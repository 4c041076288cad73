// Stand-in for the product's reporting server, which is not in this source. It listens on
// 127.0.0.1 on the port it is given, splits what the agents send on "?EndOfMessage?" and writes
// each message to a file of its own in the folder it is given, with a line on the console.
// Usage: mono ReportingServer.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReportingServerStandIn
{
    public static class ReportingServer
    {
        private const string EndOfMessage = "?EndOfMessage?";
        private static int received;

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = args[1];
            Directory.CreateDirectory(folder);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Reporting server listening on 127.0.0.1:" + port + ", messages go to " + folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => Receive(client, folder));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Reads one connection to its end. Text after the last marker is not a whole message and is dropped.
        /// </summary>
        private static void Receive(TcpClient client, string folder)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                Decoder decoder = Encoding.UTF8.GetDecoder();
                byte[] buffer = new byte[8192];
                char[] chars = new char[8192];
                string pending = string.Empty;
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending += new string(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                    int end;
                    while ((end = pending.IndexOf(EndOfMessage, StringComparison.Ordinal)) >= 0)
                    {
                        Save(pending.Substring(0, end), folder);
                        pending = pending.Substring(end + EndOfMessage.Length);
                    }
                }
            }
        }

        private static void Save(string message, string folder)
        {
            int number = Interlocked.Increment(ref received);
            string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + number + ".xml");
            File.WriteAllText(path, message);
            Console.WriteLine("Message " + number + " received (" + message.Length + " characters): " + path);
        }
    }
}
