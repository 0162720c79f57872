using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZalteTro.Core;

/// <summary>
/// Replaces the running launcher with a newer one that the manifest names. The old file is set
/// aside as <c>.old</c>, since a running program cannot be deleted, and the next start removes it.
/// </summary>
internal static class SelfUpdater
{
    private static string OldPath => Environment.ProcessPath + ".old";

    public static void CleanupOld()
    {
        try { File.Delete(OldPath); }
        catch (Exception error) { Log.Error("cleanup", error); }
    }

    /// <summary>
    /// Returns true when the new launcher was put in place and started; this one should then close.
    /// </summary>
    public static async Task<bool> TryApplyAsync(string baseUrl, FeedManifest manifest, IProgress<UpdateProgress> progress, CancellationToken token)
    {
        if (!Version.TryParse(manifest.LauncherVersion, out var latest) || latest <= Version.Parse(AppInfo.Version)) return false;

        // Downloaded and checked away from the launcher, so a bad file changes nothing next to it.
        var download = Path.GetTempFileName();
        await ClientUpdater.DownloadAsync(baseUrl + manifest.LauncherFile, download, manifest.LauncherSha256, "Aktualizacja launchera...", "Pobrany plik launchera jest uszkodzony.", progress, token);

        var launcher = Environment.ProcessPath;
        File.Move(launcher, OldPath, overwrite: true);
        File.Move(download, launcher);
        Process.Start(new ProcessStartInfo(launcher) { UseShellExecute = false });
        Log.Write("launcher updated to " + manifest.LauncherVersion);
        return true;
    }
}
