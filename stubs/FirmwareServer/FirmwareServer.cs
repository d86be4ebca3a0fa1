// Stand-in for the maker's firmware server: serves the images of one folder over HTTP on 127.0.0.1.
using System.IO.Hashing;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace FirmwareServer;

/// <summary>
/// Serves each file "&lt;version&gt;_&lt;type&gt;.bin" of a folder (e.g. "LSWL-03.14_Beta.bin"):
/// GET /firmware[?device=PREFIX] lists them as JSON {Name, VersionFw, Type, LenghtFw, CrcFw (CRC-32), TimeT (file time, Unix seconds)};
/// GET /firmware/image?version=V&amp;type=T returns the file's bytes.
/// </summary>
public sealed class FirmwareServer : IDisposable
{
    private readonly string _folder;
    private readonly HttpListener _listener = new HttpListener();

    public string BaseAddress { get; }

    public FirmwareServer(string folder, int port = 0)
    {
        _folder = folder;
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseAddress = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseAddress);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: FirmwareServer <folder> [port]");
            return;
        }
        using var server = new FirmwareServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 5080);
        Console.WriteLine($"Serving {args[0]} at {server.BaseAddress}; press Enter to stop");
        Console.ReadLine();
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                Write(context.Response, Encoding.UTF8.GetBytes(ex.Message), "text/plain");
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        var images = Directory.GetFiles(_folder, "*.bin").Select(Describe).Where(i => i != null).ToList();
        string path = request.Url!.AbsolutePath.TrimEnd('/');

        if (path == "/firmware")
        {
            string? device = request.QueryString["device"];
            var list = images.Where(i => device == null || i!.VersionFw.StartsWith(device + "-")).ToList();
            Write(response, JsonSerializer.SerializeToUtf8Bytes(list), "application/json");
        }
        else if (path == "/firmware/image")
        {
            var image = images.FirstOrDefault(i => i!.VersionFw == request.QueryString["version"] && i.Type == request.QueryString["type"]);
            if (image == null)
            {
                response.StatusCode = 404;
                Write(response, Array.Empty<byte>(), "text/plain");
                return;
            }
            Write(response, File.ReadAllBytes(Path.Combine(_folder, image.Name)), "application/octet-stream");
        }
        else
        {
            response.StatusCode = 404;
            Write(response, Array.Empty<byte>(), "text/plain");
        }
    }

    private static void Write(HttpListenerResponse response, byte[] body, string contentType)
    {
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body);
        response.Close();
    }

    private static Image? Describe(string file)
    {
        string name = Path.GetFileNameWithoutExtension(file);
        int split = name.LastIndexOf('_');
        if (split < 0)
        {
            return null;
        }
        byte[] data = File.ReadAllBytes(file);
        return new Image(Path.GetFileName(file), name.Substring(0, split), name.Substring(split + 1), data.Length,
            Crc32.HashToUInt32(data), (uint)new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds());
    }

    public void Dispose()
    {
        _listener.Close();
    }

    private sealed record Image(string Name, string VersionFw, string Type, int LenghtFw, uint CrcFw, uint TimeT);
}
