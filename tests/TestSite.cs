using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

// The tests share one data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalteTro.Tests;

/// <summary>
/// Serves the files of a temporary folder on 127.0.0.1, as the server's launcher folder does.
/// </summary>
internal sealed class TestSite : IDisposable
{
    private readonly HttpListener _listener = new();

    public TestSite()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = ServeAsync();
    }

    /// <summary>
    /// Keeps the launcher's settings and log in a temporary folder: on Linux LocalApplicationData
    /// follows XDG_DATA_HOME.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTemporaryDataFolder() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("zaltetro-data").FullName);

    public string Folder { get; } = Directory.CreateTempSubdirectory("zaltetro-site").FullName;
    public string Url { get; }
    public List<string> Requests { get; } = [];

    public void Add(string name, byte[] bytes) => File.WriteAllBytes(Path.Combine(Folder, name), bytes);

    private async Task ServeAsync()
    {
        while (true)
        {
            var context = await _listener.GetContextAsync();
            var file = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
            lock (Requests) Requests.Add(Path.GetFileName(file));
            if (File.Exists(file))
            {
                var bytes = File.ReadAllBytes(file);
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes);
            }
            else context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
