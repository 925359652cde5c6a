// Stand-in for the game's time server: a loopback HTTP server that answers every GET with
// {"status":true,"time":<seconds since 1970>} from this machine's clock. Run on its own, it serves at
// the port of the game's setting (networkConfig.timeStampUrl in GameData/ZendaRaData) until stopped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class TimeServer : IDisposable
{
    private readonly TcpListener listener;

    /// <summary>The address to put in the game's NetworkConfig.</summary>
    public string Url { get; }

    /// <summary>Serves on a free port.</summary>
    public TimeServer() : this(0)
    {
    }

    public TimeServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/time";
        Task.Run(Serve);
    }

    public static void Main()
    {
        string data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ZendaRaData.json"));
        string url = JsonDocument.Parse(data).RootElement.GetProperty("networkConfig").GetProperty("timeStampUrl").GetString();
        using (var server = new TimeServer(new Uri(url).Port))
        {
            Console.WriteLine("Time server at " + server.Url + " until stopped (Ctrl+C)");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    private async Task Serve()
    {
        while (true)
        {
            using TcpClient client = await listener.AcceptTcpClientAsync();
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
            {
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string body = "{\"status\":true,\"time\":" + now + "}";
            string response = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body;
            byte[] bytes = Encoding.ASCII.GetBytes(response);
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
