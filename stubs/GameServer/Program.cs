// Stand-in for the game's server: accepts TCP connections on 127.0.0.1 and prints every line the client sends
// (the JSON lines {"cmd":…,"data":…} of WebManager.CMD) to stdout. It computes no replies.
// Port: first argument, else GAME_SERVER_PORT, else 9000 (0 picks a free port). Once listening it writes
// "listening 127.0.0.1:<port>" to stderr.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

static class Program
{
    static readonly object outLock = new object();

    static async Task Main(string[] args)
    {
        string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = string.IsNullOrEmpty(portText) ? 9000 : int.Parse(portText);
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.Error.WriteLine("listening 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    static async Task Serve(TcpClient client)
    {
        using (client)
        using (StreamReader reader = new StreamReader(client.GetStream()))
        {
            try
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    lock (outLock)
                    {
                        Console.Out.WriteLine(line);
                        Console.Out.Flush();
                    }
                }
            }
            catch (IOException)
            {
                // the client dropped the connection
            }
        }
    }
}
