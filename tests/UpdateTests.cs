using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalteTro.Core;

namespace ZalteTro.Tests;

public sealed class UpdateTests : IDisposable
{
    /// <summary>
    /// Random bytes make a stale or wrong download fail the comparisons; 300,000 bytes shows as
    /// "0,3 MB".
    /// </summary>
    private static readonly byte[] Client = RandomNumberGenerator.GetBytes(300_000);
    private readonly TestSite _site = new();
    private readonly Reports _reports = new();
    private readonly LauncherSettings _settings;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own site, install folder
    /// and report list.
    /// </summary>
    public UpdateTests()
    {
        _settings = new LauncherSettings { InstallDir = Path.Combine(_site.Folder, "install") };
        _site.Add("RenviraOTS.exe", Client);
    }

    private string ClientPath => Path.Combine(_settings.InstallDir, "RenviraOTS.exe");

    private static string Sha(byte[] bytes) => Convert.ToHexStringLower(SHA256.HashData(bytes));

    private Task<FeedManifest> ServeManifest(string clientSha256)
    {
        _site.Add("version.json", Encoding.UTF8.GetBytes($$"""
            {"created": "2026-11-09T09:30:00Z", "clientFile": "RenviraOTS.exe", "clientSha256": "{{clientSha256}}", "launcherVersion": "1.0.0"}
            """));
        return FeedManifest.LoadAsync(_site.Url, CancellationToken.None);
    }

    private Task<UpdateResult> Update(FeedManifest manifest, bool forceVerify) =>
        new ClientUpdater(_site.Url, _settings, _reports).UpdateAsync(manifest, forceVerify, CancellationToken.None);

    [Fact]
    public async Task TheClientIsDownloadedOnceThenUpToDate()
    {
        var manifest = await ServeManifest(Sha(Client));

        Assert.Equal(UpdateResult.Updated, await Update(manifest, false));
        Assert.Equal(Client, File.ReadAllBytes(ClientPath));
        // Every report carries the full size as Total, even the first one.
        Assert.All(_reports, each => Assert.Equal(Client.Length, each.Total));
        var model = new MainViewModel(_site.Url, _settings);
        model.ShowProgress(_reports[0]);
        // The first report has nothing downloaded yet, so speed and time left show a dash.
        Assert.Equal(("0,0 MB / 0,3 MB  (0%)", "-", "Pozostało: -"), (model.BytesText, model.SpeedText, model.EtaText));

        // The next start trusts the recorded checksum and downloads nothing.
        var asked = _site.Requests.Count;
        var next = new ClientUpdater(_site.Url, LauncherSettings.Load(), _reports);
        Assert.Equal(UpdateResult.UpToDate, await next.UpdateAsync(manifest, false, CancellationToken.None));
        Assert.Equal(asked, _site.Requests.Count);
    }

    [Fact]
    public async Task RepairDownloadsACorruptedClientAgain()
    {
        var manifest = await ServeManifest(Sha(Client));
        await Update(manifest, false);
        File.WriteAllText(ClientPath, "zepsuty");

        // Without forced verification the recorded checksum still matches the manifest, so the
        // damaged file goes unnoticed; forcing it hashes the file again.
        Assert.Equal(UpdateResult.UpToDate, await Update(manifest, false));
        Assert.Equal(UpdateResult.Updated, await Update(manifest, true));
        Assert.Equal(Client, File.ReadAllBytes(ClientPath));
    }

    [Fact]
    public async Task ADownloadThatFailsItsChecksumLeavesNoClient()
    {
        // The served client never matches this checksum.
        var manifest = await ServeManifest(Sha([1, 2, 3]));
        var error = await Assert.ThrowsAsync<InvalidDataException>(() => Update(manifest, false));
        Assert.Equal("Pobrany plik klienta jest uszkodzony.", error.Message);
        // The install folder must exist but hold no partial or rejected file.
        Assert.Empty(Directory.GetFiles(_settings.InstallDir));
    }

    [Fact]
    public async Task AManifestWithoutAChecksumIsRefused()
    {
        // "abc" is not a SHA-256 hex digest, so loading the manifest fails.
        await Assert.ThrowsAsync<InvalidDataException>(() => ServeManifest("abc"));
    }

    [Fact]
    public async Task TheLauncherIsReplacedOnlyByANewerCheckedFile()
    {
        _site.Add("ZalteTro.exe", [1, 2, 3]);
        // The checksum never matches, so a fault here throws instead of replacing the test host.
        var manifest = new FeedManifest { LauncherVersion = AppInfo.Version, LauncherFile = "ZalteTro.exe", LauncherSha256 = Sha([9]) };

        // The same version makes no request at all.
        Assert.False(await SelfUpdater.TryApplyAsync(_site.Url, manifest, _reports, CancellationToken.None));
        Assert.Empty(_site.Requests);

        manifest.LauncherVersion = "99.0.0";
        await Assert.ThrowsAsync<InvalidDataException>(() => SelfUpdater.TryApplyAsync(_site.Url, manifest, _reports, CancellationToken.None));
        Assert.Equal(["ZalteTro.exe"], _site.Requests);
        // A rejected download must leave no renamed copy of the running executable.
        Assert.False(File.Exists(Environment.ProcessPath + ".old"));
    }

    public void Dispose() => _site.Dispose();

    /// <summary>
    /// Report adds at once, so the list is complete when the update returns, unlike
    /// Progress&lt;T&gt;, which posts to a captured context.
    /// </summary>
    private sealed class Reports : List<UpdateProgress>, IProgress<UpdateProgress>
    {
        public void Report(UpdateProgress value) => Add(value);
    }
}
