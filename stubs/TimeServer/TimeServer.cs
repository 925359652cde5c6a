// Stand-in for the game's time server: a loopback HTTP server that answers every GET with
// {"status":true,"time":<seconds since 1970>} from this machine's clock.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class TimeServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

    /// <summary>The address to put in the game's NetworkConfig.</summary>
    public string Url { get; }

    public TimeServer()
    {
        listener.Start();
        Url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/time";
        Task.Run(Serve);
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
