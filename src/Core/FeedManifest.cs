using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ZalteTro.Core;

/// <summary>
/// The server's version.json: the current client and launcher releases.
/// </summary>
internal sealed class FeedManifest
{
    /// <summary>
    /// The release time, shown as published.
    /// </summary>
    public string Created { get; set; } = "";
    public string ClientFile { get; set; } = "";
    public string ClientSha256 { get; set; } = "";
    public string LauncherVersion { get; set; } = "";
    public string LauncherFile { get; set; } = "";
    public string LauncherSha256 { get; set; } = "";

    /// <summary>
    /// Refuses a manifest without a client file or a 64-hex-digit client checksum, which the
    /// updater compares and the client line shows in part.
    /// </summary>
    public static async Task<FeedManifest> LoadAsync(string baseUrl, CancellationToken token)
    {
        var manifest = JsonSerializer.Deserialize<FeedManifest>(await ApiClient.Http.GetStringAsync(baseUrl + "version.json", token), JsonSerializerOptions.Web);
        if (string.IsNullOrWhiteSpace(manifest?.ClientFile) || manifest.ClientSha256?.Length != 64 || !manifest.ClientSha256.All(char.IsAsciiHexDigit))
            throw new InvalidDataException("Plik version.json nie podaje pliku klienta lub jego sumy SHA-256.");
        return manifest;
    }
}
